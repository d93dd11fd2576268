/*
 * Holds a posted event's ID, sender and arguments until delivery, and supplies a match on ID so
 * that every queued copy of one event can be removed at once.
 */
using System;
namespace Fensavex.Framework.Event
{
    public class QueuedEvent
    {
        private EventID _eventID;
        private object _sender;
        private EventComponentArgs _args;

        public QueuedEvent(EventID eventID, object sender, EventComponentArgs args)
        {
            _eventID = eventID;
            _sender = sender;
            _args = args;
        }

        public EventID ID
        {
            get { return _eventID; }
        }

        public EventComponentArgs Args
        {
            get { return _args; }
        }

        public object Sender
        {
            get { return _sender; }
        }
    }

    public class QueuedEventCondition
    {
        private EventID _eventID;

        public QueuedEventCondition(EventID eventID)
        {
            _eventID = eventID;
        }

        /// <summary>
        /// Passed as a method group to List.RemoveAll, with the ID held as instance state.
        /// </summary>
        public Boolean Predicate(QueuedEvent item)
        {
            return (item.ID == _eventID);
        }
    }
}
