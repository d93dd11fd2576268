using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking
{
	/// <summary>
	/// Decides whether a message that arrived from the network is posted.
	/// </summary>
	public interface IMessageFilter
	{
		bool IsValidMessage(LocalNetworkPlayer to, IPlayer from, NetworkEventPacket data);
	}
}
