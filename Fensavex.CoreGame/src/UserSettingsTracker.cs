using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Game.Poker
{
    /// <summary>
    /// Answers the settings component: once a signed-in player's settings are ready to load, it
    /// posts UserSettingsBeginLoad so that they load.
    /// </summary>
    public class UserSettingsTracker
    {
        public void Initialize()
        {
            IEventService eventService = GameServices<IEventService>.GetService();
            eventService.Subscribe(UserSettingsEvents.UserSettingsReadyToLoad, this, new EventDelegate(OnReadyToLoad));
        }

        public void Release()
        {
            IEventService eventService = GameServices<IEventService>.GetService();
            eventService.UnsubscribeAll(this);
        }

        private void OnReadyToLoad(EventID eventID, object sender, EventComponentArgs args)
        {
            GameServices<IEventService>.GetService().PostEvent(UserSettingsEvents.UserSettingsBeginLoad, this, null);
        }
    }
}
