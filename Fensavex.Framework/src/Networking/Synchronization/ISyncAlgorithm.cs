using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Networking.Synchronization
{
	/// <summary>
	/// One side, host or peer, of the game-state synchronization.
	/// </summary>
	public interface ISyncAlgorithm
	{
		void Update(GameTime gameTime);

		bool IsSyncPending();

		void BeginSynchronization();

		void BreakSynchronization();

		bool IsProperAlgorithm();
	}
}
