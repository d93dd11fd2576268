using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI
{
    /// <summary>
    /// An interface that allows a component to receive notifications of control property changes and event stimuli.
    /// </summary>
    public interface IControlHandler
    {
        /// <summary>
        /// Focused state changed.  TextControls will use this information to show a border.
        /// </summary>
        /// <param name="oldFocus"></param>
        /// <param name="newFocus"></param>
        void OnFocusedChanged(bool oldFocus, bool newFocus);
        
        /// <summary>
        /// Enabled state changed.  Controls will update their scenegraph rendering based on this state.
        /// The sequence for this is, the enabled state is changed, then notification is sent to the behaviors.
        /// </summary>
        /// <param name="oldEnabled"></param>
        /// <param name="newEnabled"></param>
        void OnEnabledChanged(bool oldEnabled, bool newEnabled);
        
        /// <summary>
        /// UnfocusedInput changed.
        /// </summary>
        /// <param name="oldUnfocusedInput"></param>
        /// <param name="newUnfocusedInput"></param>
        void OnUnfocusedInputChanged(bool oldUnfocusedInput, bool newUnfocusedInput);
                
        /// <summary>
        /// NavUp changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavUp"></param>
        /// <param name="newNavUp"></param>
        void OnNavUpChanged(UIControl oldNavUp, UIControl newNavUp);
        
        /// <summary>
        /// NavDown changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavDown"></param>
        /// <param name="newNavDown"></param>
        void OnNavDownChanged(UIControl oldNavDown, UIControl newNavDown);
                
        /// <summary>
        /// NavLeft changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavLeft"></param>
        /// <param name="newNavLeft"></param>
        void OnNavLeftChanged(UIControl oldNavLeft, UIControl newNavLeft);
        
        /// <summary>
        /// NavRight changed.  Controls implement this information in their focus selection.
        /// </summary>
        /// <param name="oldNavRight"></param>
        /// <param name="newNavRight"></param>
        void OnNavRightChanged(UIControl oldNavRight, UIControl newNavRight);

        /// <summary>
        /// Trigger array changed.
        /// </summary>
        /// <param name="oldTrigger"></param>
        /// <param name="newTrigger"></param>
        void OnTriggerChanged(TriggerEventContext[] oldTrigger, TriggerEventContext[] newTrigger);

        /// <summary>
        /// Processes the event coming from the event service.  Events are queued up and an invocation is done at the
        /// end of the frame.  A user specifices a string which maps to a particular enum from <see cref="EventID"/>.
        /// The string will be converted to an enum, and you will use this as the switch statement.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="args"></param>
        bool OnTrigger(EventID eventID, ControlTriggerArgs args);

        /// <summary>
        /// Called when the Behavior is being created by torque.  Usually when the Owner UIControl has its instance created.
        /// </summary>
        /// <param name="initParams">Initialization parameters. Not used currently.</param>
        bool OnCreate(object initParams);
    }
}
