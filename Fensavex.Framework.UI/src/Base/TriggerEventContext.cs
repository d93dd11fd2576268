using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;

namespace Fensavex.Framework.UI.Base
{
    /// <summary>
    /// This class defines a trigger event context that tells button behavior where
    /// to post an event when trigger input is detected.
    /// </summary>
    public class TriggerEventContext : IPropertyProvider
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public TriggerEventContext()
        {
            // An unconfigured context posts the invalid event ID, and its action is the default
            // value of InputActionID.
            EventID = BaseEventIDs.ErrorInvalidEventID;
            ActionID = default(InputActionID);
        }

        /// <summary>
        /// Construct a trigger event context from event ID and action ID.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="actionID"></param>
        public TriggerEventContext(EventID eventID, InputActionID actionID)
        {
            ActionID = actionID;
            EventID = eventID;
        }
        #endregion Constructors


        /// <summary>
        /// ID of the event which this context will generate.
        /// </summary>
        public EventID EventID;

        /// <summary>
        /// ID of the input action required to generate the event
        /// </summary>
        public InputActionID ActionID;

        /// <summary>
        /// Unknown names are ignored here, while GetProperty throws for them.
        /// </summary>
        public void SetProperty(string propName, object propValue)
        {
            if ("EventID" == propName)
            {
                // The value must already be of the exact type; an unboxing cast throws on any
                // other type.
                EventID = (EventID)propValue;
                return;
            }
            else if ("ActionID" == propName)
            {
                ActionID = (InputActionID)propValue;
                return;
            }
        }

        public object GetProperty(string propName)
        {
            if ("EventID" == propName)
            {
                return EventID;
            }
            else if ("ActionID" == propName)
            {
                return ActionID;
            }

            throw new System.InvalidOperationException();
        }
    }
}
