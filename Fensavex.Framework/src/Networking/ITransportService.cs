using Microsoft.Xna.Framework.Net;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking
{
	/// <summary>
	/// Queues data for a network gamer and hands received packets to the messaging service.
	/// </summary>
	public interface ITransportService
	{
		void SendTo(LocalNetworkGamer sender, NetworkGamer gamer, object data, SendDataOptions options);

		void ReceiveFrom(LocalNetworkPlayer player, LocalNetworkGamer receiver);
	}
}
