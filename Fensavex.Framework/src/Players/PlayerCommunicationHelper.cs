using Fensavex.Framework.Event;
using Fensavex.Framework.Core;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Serialization;


namespace Fensavex.Framework.Players {
    public class PlayerCommunicationHelper {
        /// <summary>
        /// Sends the event to local event manager.
        /// </summary>
        /// <param name="from">From player.</param>
        /// <param name="eventID">The event ID.</param>
        /// <param name="args">Arguments to attach to the event.</param>
        public static void SendEventLocally(IPlayer from, EventID eventID, EventComponentArgs args) {
            // Posts on the local event service with the player as sender.
            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            eventService.PostEvent(eventID, from, args);
        }
    }
}
