/*
 * A button behavior that runs the base trigger handling, then posts a backward scene-navigation
 * event.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.SceneManagement;

namespace Fensavex.Framework.UI.Behaviors
{
    public class BackButtonBehavior : ButtonBehavior
    {
        public override bool OnTrigger(EventID eventID, ControlTriggerArgs args)
        {
            // The base result is returned unchanged, and the back request is posted whatever that
            // result is.
            bool retVal = base.OnTrigger(eventID, args);

            IEventService eventService = GameServiceHelper.GetService(typeof(IEventService)) as IEventService;
            eventService.PostEvent(UILibEvents.Scene_NavigateBackward, this, null);

            return retVal;
        }
    }
}
