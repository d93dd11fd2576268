using Fensavex.Framework.Event;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Networking
{
	/// <summary>
	/// Sends events from one player to another, locally or over the transport, and takes the
	/// packets the transport receives.
	/// </summary>
	public interface IMessagingService
	{
		void PostMessage(IPlayer from, IPlayer to, EventID eventID, EventComponentArgs args);

		void OnDataArrived(LocalNetworkPlayer to, IPlayer from, NetworkEventPacket data);
	}
}
