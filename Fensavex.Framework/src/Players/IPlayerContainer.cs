/*
 * Declares the game's registry of players: adding and removing them, handing out player IDs, and
 * finding a player by ID, gamertag or index.
 */
namespace Fensavex.Framework.Players
{
	/// <summary>
	/// The registry of the game's players.
	/// </summary>
	public interface IPlayerContainer
	{
		void Add(IPlayer player);

		void Remove(IPlayer player);

		int CreatePlayerID();

		IPlayer FindPlayerByID(int id);

		IPlayer FindPlayerByGamertag(string gamertag);

		IPlayer GetPlayerByIndex(int index);

		int Count { get; }

		void RemoveAll();

		int GetPlayerIndexByID(int id);

		void ReplacePlayer(IPlayer player, IPlayer toPlayer);
	}
}
