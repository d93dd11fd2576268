namespace Fensavex.Framework.Players
{
	/// <summary>
	/// A player in the network lobby: whether it has the rules data and whether it is done with
	/// the lobby.
	/// </summary>
	public interface ILobbyPlayer : IPlayer
	{
		bool IsDataReady { get; set; }

		bool IsLobbyReady { get; set; }
	}
}
