namespace Fensavex.Framework.GameLogic
{
	/// <summary>
	/// Access to the game held by the game holder.
	/// </summary>
	public interface IGameHolderService
	{
		/// <summary>
		/// The current game, null if none
		/// </summary>
		IFensavexGame FensavexGame { get; }

		bool IsFreezed { get; }

		/// <summary>
		/// Lock object of the game holder's handlers
		/// </summary>
		object SyncObject { get; }
	}
}
