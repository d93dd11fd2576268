/*
 * Keeps leaderboards registered under integer IDs. They can be reached by ID, by index from 0 to
 * GetLeaderboardCount() minus one, or through the enumerator. Stats are written per local player
 * as IComparable values, and PersistStats saves them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Core.Leaderboards
{
	/// <summary>
	/// The registered leaderboards and the stats of each local player on them.
	/// </summary>
	public interface ILeaderboardService
	{
		void RegisterLeaderboard(int id, ILeaderboardExpireController controller, int maxNumberOfRows);

		void RegisterLeaderboard(LeaderboardInfo leaderboardInfo);

		void UnregisterLeaderboard(int id);

		LeaderboardInfo GetLeaderboardById(int id);

		IEnumerator<LeaderboardInfo> Leaderboards { get; }

		/// <summary>
		/// Returns nothing, so the data that is read must come back by some other path.
		/// </summary>
		void BeginReadLeaderboardData(PlayerIndex playerIndex, int leaderboardId, Object sender);

		/// <summary>
		/// Maps each leaderboard ID to its new value, so one call can update several boards.
		/// </summary>
		void WriteStats(PlayerIndex playerIndex, IPlayer player, Dictionary<int, IComparable> newStats);

		void WriteStats(PlayerIndex playerIndex, IPlayer player, int leaderboardId, IComparable newStats);

		void PersistStats(PlayerIndex playerIndex);

		int GetLeaderboardCount();

		LeaderboardInfo GetLeaderboardByIndex(int index);

		string GetMyLeaderboardGamertag(PlayerIndex playerIndex);
	}
}
