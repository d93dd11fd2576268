/*
 * Dispatches input events to handlers chosen by both event ID and input action ID. Registration
 * reads the action ID from a HandleInputEventAttribute and stores it with the handler in a list
 * kept per event ID. Dispatch finds that list by event ID, then picks the entry whose action
 * matches the ActionID carried by InputDeviceEventArgs. Unlike GenericEventCategory, at most one
 * handler runs for each event.
 */
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;

namespace Fensavex.Framework.UI
{
    /// <summary>
    /// Classifies input event handlers based on more than just event ID
    /// </summary>
    public class InputEventCategory : IEventCategory
    {
        #region Nested Classes

        /// <summary>
        /// Private class for associating actionID with event handler
        /// </summary>
        private class ActionEntry
        {
            private InputActionID _actionID;
            private EventHandlerDelegate _handler;

            public ActionEntry(InputActionID actionID, EventHandlerDelegate handler)
            {
                _actionID = actionID;
                _handler = handler;
            }

            public InputActionID ActionID
            {
                get { return _actionID; }
            }

            public EventHandlerDelegate Handler
            {
                get { return _handler; }
            }
        }

        /// <summary>
        /// Wraps the wanted action ID so that its Predicate method can be passed to List.Find.
        /// </summary>
        private class HandlerSearchCondition
        {
            private InputActionID _actionID;

            public HandlerSearchCondition(InputActionID actionID)
            {
                _actionID = actionID;
            }

            public bool Predicate(ActionEntry actionEntry)
            {
                return (actionEntry.ActionID == _actionID);
            }
        }

        #endregion

        #region Private Members

        Dictionary<EventID, List<ActionEntry>> _delegates;

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public InputEventCategory()
        {
            _delegates = new Dictionary<EventID, List<ActionEntry>>();
        }

        #endregion

        #region IEventCategory Members

        public void AddEventHandler(EventHandlerDelegate handler, HandleEventAttribute sourceAttribute)
        {
            // The attribute must be a HandleInputEventAttribute; for any other
            // HandleEventAttribute this cast throws InvalidCastException.
            HandleInputEventAttribute inputEventAttribute = (HandleInputEventAttribute)sourceAttribute;

            List<ActionEntry> actionEntries = null;
            if (!_delegates.TryGetValue(inputEventAttribute.EventID, out actionEntries))
            {
                actionEntries = new List<ActionEntry>(8);
                _delegates[inputEventAttribute.EventID] = actionEntries;
            }

            // Entries are appended, so when two share an action ID, the earliest one is what Find
            // returns and the later one is never called.
            actionEntries.Add(new ActionEntry(inputEventAttribute.ActionID, handler));
        }

        public void ClearHandlers()
        {
            _delegates.Clear();
        }

        public bool InvokeHandler(EventID eventID, EventComponentArgs args)
        {
            // Args that are not InputDeviceEventArgs, null included, carry no action ID, so the
            // event is reported unhandled.
            InputDeviceEventArgs inputArgs = args as InputDeviceEventArgs;
            if (inputArgs != null)
            {
                List<ActionEntry> actionEntries = null;
                if (_delegates.TryGetValue(eventID, out actionEntries))
                {
                    HandlerSearchCondition searchCondition = new HandlerSearchCondition(inputArgs.ActionID);
                    // Find scans from the front and returns the first match, or null if none
                    // matches.
                    ActionEntry actionEntry = actionEntries.Find(searchCondition.Predicate);
                    if (actionEntry != null)
                    {
                        // The handler's own result is returned, and no other entry is tried even
                        // when it returns false.
                        return actionEntry.Handler(eventID, args);
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
