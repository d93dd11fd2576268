using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI.Behaviors
{
    public class SceneBehavior : CodeBehindComponent
    {
        /// <summary>
        /// Gets called when the container receives the initialize event
        /// </summary>
        /// <param name="eventID">The event id of the event that fired this response, should be "Container_Initialize"</param>
        /// <param name="args">UITargetEventArgs</param>
        /// <returns>False</returns>
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Container_Initialize")]
        protected bool OnInitElement(EventID eventID, EventComponentArgs args)
        {
            // The initialize event reaches every listener, so only the owner that is the event's
            // own target plays its intro.
            UITargetEventArgs relayTargetArgs = args as UITargetEventArgs;
            UIControl owner = this.Owner as UIControl;

            // only play the animation if we are the target (this way we don't have child animations playing)
            bool playAnimation = relayTargetArgs != null && relayTargetArgs.Target == owner && owner != null;
            if (playAnimation)
            {
                // play the intro animation which is always index 0
                owner.PlayAnimation(0, true);
            }
            // Returns false so the event keeps propagating to other handlers.
            return false;
        }

        protected override void OnRegisterDelegates()
        {
            // Registered under its method name so the event system can find it; base handlers are
            // registered afterwards.
            this.RegisterDelegate("OnInitElement", new EventHandlerDelegate(this.OnInitElement));
            base.OnRegisterDelegates();
        }
    }
}
