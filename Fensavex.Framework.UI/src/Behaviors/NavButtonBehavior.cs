/*
 * Extends the base button so that a trigger also asks for scene navigation. After the normal
 * Button_Pressed handling, it posts Scene_NavigateForward carrying NavigatePath and StayVisible.
 * Both settings can be set by name, and any other name is handed on to ButtonBehavior.
 */
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.Base;

namespace Fensavex.Framework.UI.Behaviors
{
    /// <summary>
    /// For use by buttons that navigate the SceneManager
    /// </summary>
    public class NavButtonBehavior : ButtonBehavior
    {
        #region data

        public string NavigatePath;
        public bool StayVisible;

        #endregion data

        #region construction/initialization

        public NavButtonBehavior()
        {
            // NavigatePath stays null until it is set, and the navigation event is posted with
            // whatever value it holds.
            NavigatePath = null;
            StayVisible = false;
        }

        #endregion construction/initialization


        public override bool OnTrigger(EventID eventID, ControlTriggerArgs args)
        {
            // The base call runs first, so Button_Pressed is posted before the navigation event.
            // The forward event is posted even when the base found no owner container, and the
            // base's result is passed back unchanged.
            bool handled = base.OnTrigger(eventID, args);

            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            // The third argument is null, so no description object travels with a plain
            // navigation; MessageBoxController fills the same slot with a MessageBoxDescription.
            eventService.PostEvent(UILibEvents.Scene_NavigateForward, this,
                new SceneNavigateForwardEventArgs(NavigatePath, StayVisible, null));

            return handled;
        }

        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "NavigatePath":
                    NavigatePath = (string)propValue;
                    break;
                case "StayVisible":
                    StayVisible = (bool)propValue;
                    break;
                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        public override object GetProperty(string propName)
        {
            switch (propName)
            {
                case "NavigatePath":
                    return NavigatePath;
                case "StayVisible":
                    return StayVisible;
                default:
                    return base.GetProperty(propName);
            }
        }

    }
}
