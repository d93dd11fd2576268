using System;

namespace Fensavex.Framework.Core.Leaderboards
{
	/// <summary>
	/// Tells whether a leaderboard last reset at the given date is due for a reset.
	/// </summary>
	public interface ILeaderboardExpireController
	{
		bool IsExpired(DateTime lastResetDate);
	}
}
