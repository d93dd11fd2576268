/*
 * Plays a sound cue for UI library events. Button and list item presses play UI_Press. Focus
 * changes of buttons, list items and sliders play UI_Focus. List and slider selection changes play
 * UI_Select. All seven subscriptions share one owner object, and the handlers ignore the event ID,
 * sender and args.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Sound;
using Fensavex.Framework.UI.Base;

namespace Fensavex.Game.Poker.UILogic.Common
{
    /// <summary>
    /// Plays the UI sounds on the UI library's events.
    /// </summary>
    public static class SoundHelper
    {
        /// <summary>
        /// Subscription owner key, kept private so no other code can register under it or
        /// unsubscribe it.
        /// </summary>
        private static object _eventOwner = new object();

        public static void SubscribeToUISoundEvents()
        {
            IEventService eventService = GameServices<IEventService>.GetService();
            eventService.Subscribe(UILibEvents.Button_Pressed, _eventOwner, new EventDelegate(OnPressed));
            eventService.Subscribe(UILibEvents.ListItem_Pressed, _eventOwner, new EventDelegate(OnPressed));
            eventService.Subscribe(UILibEvents.Button_FocusedChanged, _eventOwner, new EventDelegate(OnFocusChanged));
            eventService.Subscribe(UILibEvents.ListItem_FocusedChanged, _eventOwner, new EventDelegate(OnFocusChanged));
            eventService.Subscribe(UILibEvents.Slider_FocusedChanged, _eventOwner, new EventDelegate(OnFocusChanged));
            eventService.Subscribe(UILibEvents.List_SelectionChanged, _eventOwner, new EventDelegate(OnSelectionChanged));
            eventService.Subscribe(UILibEvents.Slider_SelectionChanged, _eventOwner, new EventDelegate(OnSelectionChanged));
        }

        private static void Play(string soundName)
        {
            // The sound service is looked up on every play, so it only has to be registered by the
            // time the first UI event is delivered, not when SubscribeToUISoundEvents runs.
            GameServices<ISoundService>.GetService().PlaySound(soundName, null, null);
        }

        private static void OnPressed(EventID eventID, object sender, EventComponentArgs args)
        {
            Play(SoundNames.UI_Press);
        }

        private static void OnFocusChanged(EventID eventID, object sender, EventComponentArgs args)
        {
            Play(SoundNames.UI_Focus);
        }

        private static void OnSelectionChanged(EventID eventID, object sender, EventComponentArgs args)
        {
            Play(SoundNames.UI_Select);
        }
    }
}
