/*
 * Pairs an event ID with a callback; as a struct, each copy holds its own values.
 */
namespace Fensavex.Framework.Event
{
    public struct SubscribeDataEntry
    {
        public EventID EventID;
        public EventDelegate Callback;

        public SubscribeDataEntry(EventID eventID, EventDelegate callback)
        {
            EventID = eventID;
            Callback = callback;
        }
    }
}
