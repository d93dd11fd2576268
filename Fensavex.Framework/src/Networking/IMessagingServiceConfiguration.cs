namespace Fensavex.Framework.Networking
{
	/// <summary>
	/// Configures the messaging service: the message filter and the events sent over the network.
	/// </summary>
	public interface IMessagingServiceConfiguration
	{
		IMessageFilter Filter { get; set; }

		void LoadNetworkMessageList(string xml);
	}
}
