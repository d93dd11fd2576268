/*
 * A game component that queues subscriptions, unsubscriptions and posted events from any caller
 * and applies them once per frame in Update: queued removals first, then queued additions, then
 * delivery. Listeners live in a dictionary from event ID to a list of owner and callback pairs.
 * Posted events go into the inactive queue, and ProcessEvent swaps the two queues so that events
 * posted during delivery wait for the next Update. Callbacks run on the thread that calls Update,
 * while the active queue and the listener dictionary are locked.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Event
{
    public class EventComponent : GameComponent, IEventService
    {
        #region Public types
        /// <summary>
        /// Owner is kept only as an identity for removal; because it is typed object, == compares
        /// references, so unsubscribing must pass the same instance that subscribed.
        /// </summary>
        public class EventListenerEntry
        {
            public EventListenerEntry(Object owner, EventDelegate eventDelegate)
            {
                _owner = owner;
                _eventDelegate = eventDelegate;
            }

            /** The object registered to this event */
            public Object Owner
            {
                get { return _owner; }
            }

            /** The callback to call */
            public EventDelegate CallBack
            {
                get { return _eventDelegate; }
            }

            private Object _owner;
            private EventDelegate _eventDelegate;
        }

        /// <summary>
        /// One queued subscribe or unsubscribe request; unsubscribe requests come from the
        /// two-argument constructor and carry no callback.
        /// </summary>
        public class EventSubscribeUnsubscribeItem
        {
            public EventSubscribeUnsubscribeItem(EventID eventID, Object owner, EventDelegate eventDelegate)
            {
                _eventID = eventID;
                _owner = owner;
                _eventDelegate = eventDelegate;
            }

            public EventSubscribeUnsubscribeItem(EventID eventID, Object owner)
            {
                _eventID = eventID;
                _owner = owner;
                _eventDelegate = null;
            }

            /// <summary>
            /// Matches on owner alone, so one unsubscribe for an ID removes every callback that
            /// owner registered for it, duplicates included.
            /// </summary>
            public Boolean RemovePredicate(EventListenerEntry item)
            {
                return _owner == item.Owner;
            }

            /** The eventid of this listener */
            public EventID ID
            {
                get { return _eventID; }
            }

            /** The object of this entry */
            public Object Owner
            {
                get { return _owner; }
            }

            /** The event delegate */
            public EventDelegate CallBack
            {
                get { return _eventDelegate; }
            }
            private EventID _eventID;
            private Object _owner;
            private EventDelegate _eventDelegate;

        }
        #endregion

        #region Public member functions
        public EventComponent(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            EventInitialiser.Init();

            base.Initialize();
        }

        /*
        * Check if somebody has subscribed or unsubscribed in the mean time.
        * Unsubscribing from within an event callback would modify the
        * collection being iterated, so changes are queued and applied here.
        */
        protected void AddNewListeners()
        {
            // Both apply methods lock their pending list first and the listener dictionary second.
            lock (_listenersToAdd)
            {
                lock (_listeners)
                {
                    int addListEntryCount = _listenersToAdd.Count;
                    for (int i = 0; i < addListEntryCount; i++)
                    {
                        EventSubscribeUnsubscribeItem entry = _listenersToAdd[i];
                        List<EventListenerEntry> eventListenerList = null;

                        // The first subscription to an ID creates its list and later ones append,
                        // so subscribing the same owner and callback twice calls it twice per
                        // event.
                        if (_listeners.TryGetValue(entry.ID, out eventListenerList) == false)
                        {
                            eventListenerList = new List<EventListenerEntry>();
                            _listeners.Add(entry.ID, eventListenerList);
                        }

                        eventListenerList.Add(new EventListenerEntry(entry.Owner, entry.CallBack));
                    }
                }
                // Cleared while still locked, so a concurrent Subscribe waits and lands after the
                // clear instead of being wiped before it is applied.
                _listenersToAdd.Clear();
            }
        }

        protected void RemoveListeners()
        {
            lock (_listenersToRemove)
            {
                lock (_listeners)
                {
                    int removeListEntryCount = _listenersToRemove.Count;
                    for (int i = 0; i < removeListEntryCount; i++)
                    {
                        // Removals run before additions in each Update; an unsubscribe also drops
                        // the owner's subscriptions still queued, so the later call wins.
                        EventSubscribeUnsubscribeItem entry = _listenersToRemove[i];

                        // This is a lot cleaner now, just remove from the event its entry.
                        // The rest stays in tact.
                        if (entry.ID != null)
                        {
                            List<EventListenerEntry> eventListenerList = null;
                            if (_listeners.TryGetValue(entry.ID, out eventListenerList))
                            {
                                eventListenerList.RemoveAll(entry.RemovePredicate);
                            }
                        }
                        else
                        {
                            // Looks like we didnt provide the ID of the event
                            // we want to expunge, so we will expunge all
                            // events with this owner.
                            Dictionary<EventID, List<EventListenerEntry>>.Enumerator enumerator = _listeners.GetEnumerator();
                            while (enumerator.MoveNext())
                            {

                                KeyValuePair<EventID, List<EventListenerEntry>> pair = enumerator.Current;
                                pair.Value.RemoveAll(entry.RemovePredicate);
                            }
                        }
                    }
                }

                _listenersToRemove.Clear();
            }
        }

        /*
        * Send out the events to their appropriate listeners.
        */
        protected void ProcessEvent()
        {
            // Dual lists, always need another save list to check among subscription
            lock (_eventQueueActive)
            {
                lock (_eventQueueInactive)
                {
                    // Swap the queues
                    List<QueuedEvent> exchangeList = _eventQueueActive;
                    // PostEvent keeps adding to whichever list is inactive, so after the swap it
                    // fills the emptied list while this frame's events are delivered.
                    _eventQueueActive = _eventQueueInactive;
                    _eventQueueInactive = exchangeList;
                }
            }

            // This re-reads the field, so it now locks the list that was just swapped in.
            lock (_eventQueueActive)
            {
                lock (_listeners)
                {
                    int count = _eventQueueActive.Count;
                    for (int i = 0; i < count; i++)
                    {
                        QueuedEvent queuedEvent = _eventQueueActive[i];
                        List<EventListenerEntry> entries = null;
                        // An event with no listeners at this point reaches no one and is dropped
                        // when the list is cleared.
                        if (_listeners.TryGetValue(queuedEvent.ID, out entries))
                        {
                            foreach (EventListenerEntry entry in entries)
                            {
                                // An event posted from inside a callback goes to the inactive list
                                // and is delivered in the next Update; a subscription made here is
                                // queued the same way.
                                entry.CallBack(queuedEvent.ID, queuedEvent.Sender, queuedEvent.Args);
                            }
                        }
                    }
                }
                // Emptied so that it can serve as the inactive list after the next swap.
                _eventQueueActive.Clear();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Additions run before delivery, so a listener subscribed and an event posted between
            // two Updates meet in the same Update.
            RemoveListeners();
            AddNewListeners();
            ProcessEvent();

            base.Update(gameTime);
        }

        #region IEventService interface
        public Boolean Subscribe(EventID eventID, Object owner, EventDelegate eventDelegate)
        {
            lock (_listenersToAdd)
            {
                // Always returns true; the listener takes effect only at the next Update.
                _listenersToAdd.Add(new EventSubscribeUnsubscribeItem(eventID, owner, eventDelegate));
            }
            return true;
        }

        public Boolean Unsubscribe(EventID eventID, Object owner)
        {
            // A null eventID matches every pending subscription of the owner; otherwise only those
            // whose ID Equals eventID are dropped.
            lock (_listenersToAdd)
            {
                _listenersToAdd.RemoveAll(delegate(EventSubscribeUnsubscribeItem item)
                {
                    return item.Owner == owner && (eventID == null || eventID.Equals(item.ID));
                });
            }
            lock (_listenersToRemove)
            {
                _listenersToRemove.Add(new EventSubscribeUnsubscribeItem(eventID, owner));
            }
            return true;
        }

        public Boolean UnsubscribeAll(Object owner)
        {
            // A null id stands for every event of the owner.
            return Unsubscribe(null, owner);
        }

        public bool PostEvent(EventID eventID, Object sender, EventComponentArgs args)
        {
            // Checked here so that a null ID fails at the caller instead of inside Update, where
            // the dictionary lookup would throw.
            if (eventID == null)
            {
                throw new ArgumentNullException("eventID");
            }

            lock (_eventQueueInactive)
            {
                _eventQueueInactive.Add(new QueuedEvent(eventID, sender, args));
            }
            return true;
        }

        public void RemoveEventFromInactiveQueue(EventID eventID)
        {
            if (eventID == null)
            {
                throw new ArgumentNullException("eventID");
            }

            // Only events still waiting for the next Update are removed; those already swapped
            // into the active list are out of reach.
            QueuedEventCondition condition = new QueuedEventCondition(eventID);

            lock (_eventQueueInactive)
            {
                _eventQueueInactive.RemoveAll(condition.Predicate);
            }
        }
        #endregion
        #endregion

        #region Private member functions
        private void DumpActiveEvents()
        {
            foreach (KeyValuePair<EventID, List<EventListenerEntry>> entry in _listeners)
            {
                if (entry.Value != null)
                {
                    if (entry.Value.Count > 0)
                    {
                        for (int i = 0; i < entry.Value.Count; i++)
                        {
                        }
                    }
                }
            }
        }

        private void DumpMemoryAllocated()
        {
        }
        #endregion

        #region Private fields
        #region Queued events
        List<QueuedEvent> _eventQueueInactive = new List<QueuedEvent>(64);
        List<QueuedEvent> _eventQueueActive = new List<QueuedEvent>(64);
        #endregion

        #region Listeners
        private Dictionary<EventID, List<EventListenerEntry>> _listeners = new Dictionary<EventID, List<EventListenerEntry>>(128);
        List<EventSubscribeUnsubscribeItem> _listenersToAdd = new List<EventSubscribeUnsubscribeItem>(32);
        List<EventSubscribeUnsubscribeItem> _listenersToRemove = new List<EventSubscribeUnsubscribeItem>(32);
        #endregion
        #endregion


    }
}
