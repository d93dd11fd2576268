/*
 * Listens for button presses through a handler that OnRegisterDelegates registers by name. When
 * the button named ExitButton in this behavior's own scene is pressed, the handler posts
 * RequestGameExit and reports the event as handled.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Behaviors;

namespace Fensavex.Game.Poker.UILogic
{
    /// <summary>
    /// Code-behind of the main menu scene: its Exit button asks the game to end the program.
    /// </summary>
    public class MainMenuBehavior : SceneBehavior
    {
        public const string ExitButtonName = "ExitButton";

        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Button_Pressed")]
        protected bool OnButtonPressed(EventID eventID, EventComponentArgs args)
        {
            ButtonPressedArgs buttonArgs = args as ButtonPressedArgs;
            // The `as` cast skips args of other types. The Owner check keeps a same-named button
            // in another scene from ending the game.
            if (buttonArgs != null && buttonArgs.Owner == this.Owner && buttonArgs.Target.Name == ExitButtonName)
            {
                GameServices<IEventService>.GetService().PostEvent(GlobalGameEvent.RequestGameExit, this, null);
                return true;
            }
            return false;
        }

        protected override void OnRegisterDelegates()
        {
            // The string is the handler's own method name, and the delegate is registered before
            // the base registrations run.
            this.RegisterDelegate("OnButtonPressed", new EventHandlerDelegate(this.OnButtonPressed));
            base.OnRegisterDelegates();
        }
    }
}
