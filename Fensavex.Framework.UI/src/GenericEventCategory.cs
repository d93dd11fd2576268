/*
 * Groups event handlers by event ID alone and dispatches an event to the handlers stored under its
 * ID. Any other data on the registering attribute is ignored. Handlers are tried from the most
 * recently added to the oldest, until one returns true.
 */
using System.Collections.Generic;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI
{
    /// <summary>
    /// Default category which compares just Event ID.
    /// </summary>
    public class GenericEventCategory : IEventCategory
    {
        #region Private Members

        /// <summary>
        /// One list per event ID, created on first registration; the same delegate may be added
        /// more than once.
        /// </summary>
        Dictionary<EventID, List<EventHandlerDelegate>> _delegates;

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public GenericEventCategory()
        {
            _delegates = new Dictionary<EventID, List<EventHandlerDelegate>>();
        }

        #endregion

        #region IEventCategory Members

        public void AddEventHandler(EventHandlerDelegate handler, HandleEventAttribute sourceAttribute)
        {
            List<EventHandlerDelegate> delegates = null;
            if (!_delegates.TryGetValue(sourceAttribute.EventID, out delegates))
            {
                delegates = new List<EventHandlerDelegate>(8);
                _delegates[sourceAttribute.EventID] = delegates;
            }

            delegates.Add(handler);
        }

        public void ClearHandlers()
        {
            _delegates.Clear();
        }

        public bool InvokeHandler(EventID eventID, EventComponentArgs args)
        {
            List<EventHandlerDelegate> delegates = null;
            bool isEventHandled = false;
            if (_delegates.TryGetValue(eventID, out delegates))
            {
                // Walks from the last index down, so the latest registration gets the first
                // chance. For example, with A, B and C added in that order, C runs first; if it
                // returns false, B runs, then A.
                for (int i = (delegates.Count - 1); (!isEventHandled) && (i >= 0); --i)
                {
                    if (delegates[i] != null)
                    {
                        // stop calling handlers once any of them reports the event handled
                        isEventHandled = delegates[i](eventID, args);
                    }
                }
            }

            // False when no list exists for the ID, every entry is null, or every handler returned
            // false.
            return isEventHandled;
        }

        #endregion
    }
}
