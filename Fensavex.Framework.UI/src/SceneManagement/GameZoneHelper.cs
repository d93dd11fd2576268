using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.GameLogic;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Networking;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// Watches gamer sign-out and online-status events, and resets the game when they affect the
    /// current session. A reset tears down the running game and the matchmaking session, then
    /// navigates to a scene path read from configuration. The event handlers only set flags; Update
    /// does the work, so the reset runs outside the event dispatch that reported the change.
    /// Initialize must run once to subscribe, and the shared GameZoneInfo tells the handlers which
    /// zone is active and which players count.
    /// </summary>
    public static class GameZoneHelper
    {
        #region members
        /// <summary>
        /// Configuration keys whose string values give the scene path for each kind of reset;
        /// ResetTo reads them from IConfigurationService.
        /// </summary>
        private static readonly string OnSignoutNavigationPathKey = "OnSignoutNavigationPath";
        private static readonly string OnOfflineNavigationPathKey = "OnOfflineNavigationPath";
        private static GameZoneInfo _zoneInfo;
        private static bool _needResetToSplash;
        private static bool _needResetToMainMenu;
        /// <summary>
        /// Plain object used as the subscriber identity for Subscribe and as the sender of the
        /// TerminateGame event.
        /// </summary>
        private static object _eventOwner; // owner object for event subscription
        #endregion members

        #region properties
        /// <summary>
        /// Info about the current active game zone.
        /// </summary>
        public static GameZoneInfo ZoneInfo
        {
            get { return _zoneInfo; }
        }
        #endregion properties

        #region constructors
        static GameZoneHelper()
        {
            _zoneInfo = new GameZoneInfo();

            _eventOwner = new object();
            _needResetToSplash = false;
            _needResetToMainMenu = false;
        }
        #endregion constructors

        #region methods

        /// <summary>
        /// Initializes the game zone helper.
        /// </summary>
        public static void Initialize()
        {
            // Subscribe to gamer events
            SubscribeToEvents();
        }

        public static void Update()
        {
            // The sign-out reset wins: if both flags are set in the same update, only the
            // OnSignoutNavigationPath reset runs.
            if (_needResetToSplash)
            {
                CleanupGameAndSession();
                ResetTo(OnSignoutNavigationPathKey); // this navigation queues an event to propagate after this call is done
            }
            else if (_needResetToMainMenu)
            {
                CleanupGameAndSession();
                ResetTo(OnOfflineNavigationPathKey); // this navigation queues an event to propagate after this call is done
            }

            // Both flags are cleared after any reset, so an offline change seen in the same update
            // as a sign-out is dropped rather than run later.
            _needResetToMainMenu = false;
            _needResetToSplash = false;
        }

        private static void SubscribeToEvents()
        {
            IEventService eventService = GameServices<IEventService>.GetService();
            eventService.Subscribe(GamerEvent.GamerSignedOut, _eventOwner, new EventDelegate(OnGamerSignedOut));
            eventService.Subscribe(GamerEvent.GamerOnlineStatusChanged,
                _eventOwner, new EventDelegate(OnGamerOnlineStatusChanged));
        }

        private static void OnGamerSignedOut(EventID eventID, object sender, EventComponentArgs args)
        {
            // check zone
            SignInChangedEventArgs signInArgs = (SignInChangedEventArgs)args;
            // A sign-out causes a reset if that gamer holds an active player slot, or, for any
            // gamer, while the MainMenu zone bit is set.
            if (IsGamerActive(signInArgs.Gamer) || _zoneInfo.TestZone(GameZone.MainMenu))
            {
                _needResetToSplash = true;
            }
        }

        private static void OnGamerOnlineStatusChanged(EventID eventID, object sender, EventComponentArgs args)
        {
            // check zone and previous state of live
            OnlineStatusChangedEventArgs onlineArgs = (OnlineStatusChangedEventArgs)args;
            // All five conditions must hold: the Multiplayer zone bit is set, the gamer object is
            // not disposed, it is now off Live, it was on before, and it holds an active slot. A
            // gamer coming back online, or one dropping offline outside multiplayer, leaves the
            // flag unset.
            if (_zoneInfo.TestZone(GameZone.Multiplayer) &&
                !onlineArgs.Gamer.IsDisposed &&
                !onlineArgs.Gamer.IsSignedInToLive &&
                onlineArgs.PreviousStatus &&
                IsGamerActive(onlineArgs.Gamer))
            {
                _needResetToMainMenu = true;
            }
        }

        private static bool IsGamerActive(SignedInGamer gamer)
        {
            // Looks up the active-player table by the gamer's controller slot.
            return _zoneInfo.GetPlayerState(gamer.PlayerIndex);
        }

        private static void ResetTo(string configKey)
        {
            ISceneManager sceneManager = GameServices<ISceneManager>.GetService();
            IEventService eventService = GameServices<IEventService>.GetService();
            IConfigurationService ConfigurationService = GameServices<IConfigurationService>.GetService();

            // get navigate path
            string navigatePath = ConfigurationService.GetString(configKey);

            // clear all scenes, cached events, queued events
            eventService.RemoveEventFromInactiveQueue(UILibEvents.Scene_NavigateForward);
            // Forward and backward navigation events still waiting are removed before ClearAll, so
            // nothing queued by the old scenes can navigate away from the reset path.
            eventService.RemoveEventFromInactiveQueue(UILibEvents.Scene_NavigateBackward);
            sceneManager.RemoveCachedEvents(UILibEvents.Scene_NavigateForward);
            sceneManager.RemoveCachedEvents(UILibEvents.Scene_NavigateBackward);
            sceneManager.ClearAll();
            sceneManager.NavigateForward(navigatePath, false, null);
        }

        private static void CleanupGameAndSession()
        {
            IEventService eventService = GameServices<IEventService>.GetService();
            IGameHolderService gameHolderService = GameServices<IGameHolderService>.GetService();
            IMatchMaking matchMakingService = GameServices<IMatchMaking>.GetService();

            // destroy the game
            if (gameHolderService.FensavexGame != null)
            {
                // The game is ended by posting TerminateGame rather than by a direct call, so
                // teardown happens when the event service delivers the event.
                GameHolderTerminateGameArgs terminateGameArgs =
                    new GameHolderTerminateGameArgs(true);

                eventService.PostEvent(GameHolderEvent.TerminateGame,
                    _eventOwner, terminateGameArgs);
            }

            // clear search result if any
            if (matchMakingService.AvailableSessions != null)
            {
                // Each cleanup step is guarded, so a missing game, an absent search result or an
                // inactive session just skips that step.
                matchMakingService.ClearSearchResult();
            }

            // clear session if any
            if (matchMakingService.IsSessionActive)
            {
                matchMakingService.LeaveSession();
            }
        }
        #endregion methods
    }
}
