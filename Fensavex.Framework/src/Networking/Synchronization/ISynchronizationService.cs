namespace Fensavex.Framework.Networking.Synchronization
{
	/// <summary>
	/// Runs the synchronization algorithm that suits this machine's role in the session.
	/// </summary>
	public interface ISynchronizationService
	{
		void BeginSynchronization();

		void BreakSynchronization();

		bool IsSynchronizationPending();

		void BeginGame(ISynchronizationHelper helper);

		void EndGame();

		bool OnHostChanged(ISynchronizationHelper helper);
	}
}
