using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking.Synchronization
{
	/// <summary>
	/// The game's side of the synchronization: which players take part, the pattern each holds and
	/// the data that brings a peer in line with the host.
	/// </summary>
	public interface ISynchronizationHelper
	{
		int GetLiveInGamePlayerCount();

		int[] GetInGameLivePlayers();

		bool IsPlayerShouldSync(IPlayer player);

		void PrepareSyncPattern(IPlayer player);

		object GetSyncPattern(IPlayer player);

		void ReleaseSyncPattern(IPlayer player);

		bool IsPatternInSync(IPlayer player, object syncPattern);

		object GetSyncData(IPlayer player);

		void ApplySyncData(IPlayer player, object syncData);
	}
}
