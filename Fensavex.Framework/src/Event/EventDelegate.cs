namespace Fensavex.Framework.Event
{
	/// <summary>
	/// Callback of a subscriber, called with the posted event's id, sender and arguments.
	/// </summary>
	public delegate void EventDelegate(EventID eventID, object sender, EventComponentArgs args);
}
