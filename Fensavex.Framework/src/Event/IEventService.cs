using System;

namespace Fensavex.Framework.Event
{
	/// <summary>
	/// Event bus: subscriptions and posted events take effect on the service's next Update.
	/// </summary>
	public interface IEventService
	{
		/// <summary>
		/// Register a callback of the owner for the event
		/// </summary>
		Boolean Subscribe(EventID eventID, Object owner, EventDelegate eventDelegate);

		/// <summary>
		/// Remove every callback the owner registered for the event
		/// </summary>
		Boolean Unsubscribe(EventID eventID, Object owner);

		/// <summary>
		/// Remove every callback the owner registered for any event
		/// </summary>
		Boolean UnsubscribeAll(Object owner);

		/// <summary>
		/// Queue the event for delivery to its subscribers
		/// </summary>
		bool PostEvent(EventID eventID, Object sender, EventComponentArgs args);

		/// <summary>
		/// Drop queued events of this id that have not been delivered yet
		/// </summary>
		void RemoveEventFromInactiveQueue(EventID eventID);
	}
}
