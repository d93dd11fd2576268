/*
 * Tracks achievements for each player slot and keeps a shared bank of achievement descriptions
 * loaded from XML. AwardAchievement only queues a request. On each Update, for a Ready player, the
 * queued IDs are appended to the array kept in user settings and moved to a pending list. In the
 * same pass each pending ID posts an AchievementAwarded event; after the last one, the awarded
 * list is re-read from settings and the player returns to Ready. A successful settings-load event
 * makes a slot Ready and reads its past awards, and sign-out resets it to None. Initialize must
 * run so these events are subscribed.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Fensavex.Framework.Core;
using Fensavex.Framework.Event;


namespace Fensavex.Framework.Achievements {
    public class UserAchievementsComponent : GameComponent, IUserAchievementManager, IAchievementBank, IAchievementBankSettings {
        /// <summary>
        /// Settings key under which each player's UserAchievement array is stored and read back.
        /// </summary>
        static readonly string _AchievementSettingsKey = "__Achievements__";

        public UserAchievementsComponent(Game game) : base(game) {
            // The bank stays null until Load is called, and bank lookups treat null as empty.
            _achievementBank = null;
            // Per-player records are built here, so queries work before Initialize and report
            // state None.
            InitializeUserAchievementData();
        }

        #region Game component overrides
        public override void Initialize() {
            // Without this subscription no slot ever leaves state None, so queued awards would
            // never be written.
            SubscribeToEvents();
            base.Initialize();
        }

        public override void Update(GameTime gameTime) {
            // Runs before base.Update, so awards queued since the last frame are written and
            // resolved within this frame.
            ProcessWaitingForAward();
            base.Update(gameTime);
        }
        #endregion

        #region IUserAchievementManager methods
        /// <summary>
        /// Only queues the request and returns true. Nothing is written until Update finds the
        /// player Ready, so a player whose profile has not loaded keeps the request queued. An
        /// achievement already awarded or pending is not queued again, and false is returned.
        /// </summary>
        public bool AwardAchievement(PlayerIndex playerIndex, uint achievementID, OnAchievementAwarded callback, object context) {
            if (IsAchievementAwarded(playerIndex, achievementID) || IsAchievementAwardPending(playerIndex, achievementID)) {
                return false;
            }

            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);
            AchievementAwardRequest request = new AchievementAwardRequest(achievementID, context, callback);
            userData.WaitingForAward.Add(request);          
            
            return true;
        }

        public bool IsAchievementAwarded(PlayerIndex playerIndex, uint achievementID) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);
            int achievementIndex = FindUserAchievementIndex(achievementID, userData.Awarded);
            return achievementIndex >= 0;   // earned if we found it
        }

        public bool IsAchievementAwardPending(PlayerIndex playerIndex, uint achievementID) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);

            // Both lists count, so an ID that was already written but not yet resolved is still
            // reported as pending.
            int pendingIndex = FindRequestIndex(achievementID, userData.AwardPending);
            int waitingIndex = FindRequestIndex(achievementID, userData.WaitingForAward);

            return pendingIndex >= 0 || waitingIndex >= 0;
        }
    
        public bool IsAnyAchievementAwardPending(PlayerIndex playerIndex) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);

            // Reflects only the state flag, which is AwardPending between writing a batch of
            // awards and resolving the last of them.
            return (UserAchievementState.AwardPending == userData.State);
        }

        public bool AreAchievementsLoaded(PlayerIndex playerIndex) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);
            // None means no profile has loaded for this slot or the player signed out; Ready and
            // AwardPending both count as loaded.
            return userData.State != UserAchievementState.None;
        }

        #endregion

        #region IAchievementBank methods
        public AchievementDescription GetAchievementDescription(int index) {
            // The index is a position in the bank in XML order, not an achievement ID.
            if (_achievementBank == null || index < 0 || index >= _achievementBank.Count) {
                throw new ArgumentOutOfRangeException("index");
            }
            return _achievementBank[index];
        }

        public AchievementDescription GetAchievementDescription(uint achievementID) {
            // FindAchievementIndex returns -1 for an unknown ID or an unloaded bank, and the check
            // below turns that into an exception.
            int index = FindAchievementIndex(achievementID);
            if (_achievementBank == null || index < 0 || index >= _achievementBank.Count) {
                throw new ArgumentOutOfRangeException("achievementID");
            }

            return _achievementBank[index];
        }


        public DateTime GetAchievementDateAward(uint achievementID, PlayerIndex playerIndex) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);
            // Only the Awarded list is consulted, so this throws for an award that is still
            // waiting or pending, and for any award before the profile loads.
            int achievementIndex = FindUserAchievementIndex(achievementID, userData.Awarded);
            if (userData.Awarded == null || achievementIndex < 0 || achievementIndex >= userData.Awarded.Count) {
                throw new ArgumentOutOfRangeException("Achievement with this ID is not awarded");
            }

            return userData.Awarded[achievementIndex].DateAwarded;
        }

        /// <summary>
        /// Linear scan that returns the first description with the ID, or -1; if the XML repeats an
        /// ID, the earliest entry wins.
        /// </summary>
        public int FindAchievementIndex(uint achievementID) {
            if (_achievementBank != null) {
                for (int i = 0; i < _achievementBank.Count; i++) {
                    if (_achievementBank[i].AchievementID == achievementID) {
                        return i;
                    }
                }
            }

            return -1;
        }

        #endregion

        #region IAchievementBankSettings methods
        public void Load(string xml) {
            // Replaces the bank as a whole; if parsing throws, the assignment never happens and
            // the previous bank stays.
            _achievementBank = AchievementsLoader.Load(xml);
        }

        public int TotalAchievementCount {
            get {
                if (_achievementBank == null) {
                    return 0;
                }

                return _achievementBank.Count;
            }
        }
        #endregion

        private void InitializeUserAchievementData() {
            // One record per slot, indexed by (int)PlayerIndex, so slot i always describes
            // PlayerIndex i.
            _achievementData = new UserAchievementData[UsefulConstants.MaxPlayerCount];

            for (int i = 0; i < UsefulConstants.MaxPlayerCount; i++) {
                _achievementData[i] = new UserAchievementData((PlayerIndex)i);
            }
        }

        private UserAchievementData GetAchievementDataByPlayerIndex(PlayerIndex playerIndex) {
            // A PlayerIndex whose value is MaxPlayerCount or more throws IndexOutOfRangeException.
            return _achievementData[(int)playerIndex];
        }

        private int FindRequestIndex(uint achievementID, List<AchievementAwardRequest> list) {
            for (int i = 0; i < list.Count; i++) {
                if (list[i].AchievementID == achievementID) {
                    return i;
                }
            }

            return -1;
        }

        private int FindUserAchievementIndex(uint achievementID, List<UserAchievement> list) {
            for (int i = 0; i < list.Count; i++) {
                if (list[i].AchievementID == achievementID) {
                    return i;
                }
            }

            return -1;
        }

        private void ProcessWaitingForAward() {
            for (int i = 0; i < _achievementData.Length; i++) {
                // try to award achievements waiting for awards
                if (_achievementData[i].WaitingForAward.Count > 0 && UserAchievementState.Ready == _achievementData[i].State) {
                    // Only Ready players are written: a slot in None keeps its requests queued,
                    // and a slot in AwardPending holds new ones until the current batch resolves.
                    BeginAwardAchievements(_achievementData[i]);
                }

                // resolve the pending award requests
                if (_achievementData[i].AwardPending.Count > 0 && UserAchievementState.AwardPending == _achievementData[i].State) {
                    // The update expression leaves j at 0, so each pass handles the head entry,
                    // which OnPendingAchievementAwarded removes. The loop ends once the list is
                    // empty, and that last removal sets the slot back to Ready.
                    for (int j = 0; j < _achievementData[i].AwardPending.Count; --j, j++) {
                        OnPendingAchievementAwarded(_achievementData[i].PlayerIndex, _achievementData[i].AwardPending[j].AchievementID);
                    }
                }

            }


        }

        /// <summary>
        /// Appends every waiting request to the stored array, stamped with one shared time. For
        /// example, 3 stored plus 2 waiting gives a new array of 5 with the new ones at 3 and 4.
        /// </summary>
        private void BeginAwardAchievements(UserAchievementData userData) {
            if (userData.WaitingForAward.Count == 0) {
                return; // nothing to award
            }

            IUserSettingsService settings = (IUserSettingsService)GameServiceHelper.GetService(typeof(IUserSettingsService));

            UserAchievement[] currentUserAchievements = null;
            // A null result means nothing is stored yet and counts as zero earned achievements
            // below.
            settings.Get<UserAchievement[]>(userData.PlayerIndex, _AchievementSettingsKey, ref currentUserAchievements);

            int alreadyAchievedCount = currentUserAchievements != null ? currentUserAchievements.Length : 0;
            UserAchievement[] newUserAchievements = new UserAchievement[alreadyAchievedCount + userData.WaitingForAward.Count];
            if (currentUserAchievements != null) {
                // Earlier awards are copied first, so the stored array keeps its order and only
                // grows.
                Array.Copy(currentUserAchievements, newUserAchievements, currentUserAchievements.Length);
            }

            DateTime nowDate = DateTime.Now;
            for (int i = 0; i < userData.WaitingForAward.Count; i++) {
                newUserAchievements[alreadyAchievedCount + i] = new UserAchievement(userData.WaitingForAward[i].AchievementID, nowDate);
            }

            // The whole array is written back and replaces the previous value under the key.
            settings.Set<UserAchievement[]>(userData.PlayerIndex, _AchievementSettingsKey, newUserAchievements);

            // Setting AwardPending here lets the resolution step later in the same
            // ProcessWaitingForAward pass pick these requests up.
            userData.State = UserAchievementState.AwardPending;
            userData.AwardPending.AddRange(userData.WaitingForAward);
            // Clearing after the copy means requests queued from here on start a new batch.
            userData.WaitingForAward.Clear();

            IGuideService guideService = (IGuideService)GameServiceHelper.GetService(typeof(IGuideService));
            // In trial mode the array is still set, but the per-player save is skipped.
            if (!guideService.IsTrial()) {
                IUserSettingsPersistService persist = (IUserSettingsPersistService)GameServiceHelper.GetService(typeof(IUserSettingsPersistService));
                persist.Save(userData.PlayerIndex);
            }
        }


        /// <summary>
        /// Reads the awarded achievements from the user settings to refresh the locally stored value.
        /// </summary>
        /// <param name="playerIndex">Index of the player</param>
        private void RefreshAwardedAchievements(PlayerIndex playerIndex) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);

            UserAchievement[] userAchievements = null;
            IUserSettingsService settings = (IUserSettingsService)GameServiceHelper.GetService(typeof(IUserSettingsService));
            settings.Get<UserAchievement[]>(userData.PlayerIndex, _AchievementSettingsKey, ref userAchievements);

            // Awarded is replaced as a whole by the stored array, so newly written awards show up
            // in it only after this refresh.
            userData.Awarded.Clear();
            if (userAchievements != null) {
                userData.Awarded.AddRange(userAchievements);
            }
        }

        private void OnPendingAchievementAwarded(PlayerIndex playerIndex, uint achievementID) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);

            // find request
            int requestIndex = FindRequestIndex(achievementID, userData.AwardPending);
            // An ID with no matching request posts nothing and leaves the state unchanged.
            if (requestIndex >= 0) {
                IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
                eventService.PostEvent(AchievementEvents.AchievementAwarded, this, 
                    new AchievementAwardedEventArgs(userData.PlayerIndex, achievementID));
                
                // only allow one request per achievement id, remove the matching request
                userData.AwardPending.RemoveAt(requestIndex);

                // once all achievements award requests have been resolved, 
                // we can refresh the state of the achievements
                // this helps us pick up achievements awarded during game play
                if (userData.AwardPending.Count == 0) {
                    RefreshAwardedAchievements(playerIndex);
                    userData.State = UserAchievementState.Ready;
                }
            }
        }

        /// <summary>
        /// Clears any pending requests before reading the stored awards. Requests made before the
        /// load stay queued, unless the stored awards already hold them.
        /// </summary>
        private void OnUserProfileLoaded(PlayerIndex playerIndex) {
            ResetAchievementState(playerIndex, UserAchievementState.Ready);

            // Read the user settings to see if this user has earned
            // an achievement in the past.
            RefreshAwardedAchievements(playerIndex);
            // Example: if the stored awards hold ID 5 and IDs 5 and 7 are queued, only 7 remains,
            // so 5 is not appended a second time on the next Update.
            GetAchievementDataByPlayerIndex(playerIndex).WaitingForAward.RemoveAll(
                request => IsAchievementAwarded(playerIndex, request.AchievementID));

            // Send message saying achievements are ready to query
            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            // Posted only after the refresh, so listeners that query awards when they receive it
            // find the stored data.
            eventService.PostEvent(AchievementEvents.Achievements_Loaded, this, 
                new UserAchievementStatusArgs(playerIndex));
        }

        /// <summary>
        /// Clears Awarded and AwardPending and sets the given state. Sign-out uses None, which also
        /// clears WaitingForAward, so later award requests queue until a profile loads again.
        /// </summary>
        private void ResetAchievementState(PlayerIndex playerIndex, UserAchievementState state) {
            UserAchievementData userData = GetAchievementDataByPlayerIndex(playerIndex);

            userData.Awarded.Clear();
            userData.AwardPending.Clear();

            userData.State = state;
            if (UserAchievementState.None == state) {
                userData.WaitingForAward.Clear();
            }
        }

        private void SubscribeToEvents() {
            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            eventService.Subscribe(UserSettingsEvents.UserSettingsLoadResult, this, new EventDelegate(OnUserSettingsReady));
            eventService.Subscribe(GamerEvent.GamerSignedOut, this, new EventDelegate(OnPlayerSignedOut));
        }

        private void OnUserSettingsReady(EventID eventID, object sender, EventComponentArgs eventArgs) {
            // The cast expects this event to carry UserSettingsEventArgs; any other args type
            // throws InvalidCastException.
            UserSettingsEventArgs args = (UserSettingsEventArgs)eventArgs;

            // A failed load changes nothing, so the slot keeps its state and queued requests keep
            // waiting.
            if (args.Result) {
                OnUserProfileLoaded(args.PlayerIndex);
            }
        }

        private void OnPlayerSignedOut(EventID eventID, object sender, EventComponentArgs eventArgs) {
            SignInChangedEventArgs args = (SignInChangedEventArgs)eventArgs;
            // The gamer's slot drops to None, which discards its awarded, pending and queued
            // lists.
            ResetAchievementState(args.Gamer.PlayerIndex, UserAchievementState.None);
        }

        /// <summary>
        /// One queued award: the achievement ID plus the caller's context and callback, carried
        /// unchanged from AwardAchievement through the waiting and pending lists.
        /// </summary>
        private class AchievementAwardRequest {
            private uint _achievementID;
            private object _context;
            private OnAchievementAwarded _callback;

            public AchievementAwardRequest(uint achievementID, object context, OnAchievementAwarded callback) {
                _achievementID = achievementID;
                _context = context;
                _callback = callback;
            }

            public uint AchievementID { get { return _achievementID; } }
            public object Context { get { return _context; } }
            public OnAchievementAwarded Callback { get { return _callback; } }
        }


        /// <summary>
        /// None means no profile data has been read; Ready means stored awards are read and new
        /// requests may be written; AwardPending means a batch has been written and not yet
        /// resolved.
        /// </summary>
        private enum UserAchievementState {
            None,
            Ready,
            AwardPending,
        }

        /// <summary>
        /// Per-slot record. Requests move from WaitingForAward to AwardPending and are then
        /// dropped, while Awarded mirrors the array stored in settings as of the last refresh.
        /// </summary>
        private class UserAchievementData {
            public UserAchievementData(PlayerIndex playerIndex) {
                _playerIndex = playerIndex;
                _state = UserAchievementState.None;
                _awarded = new List<UserAchievement>(16);
                _waitingForAward = new List<AchievementAwardRequest>(4);
                _pending = new List<AchievementAwardRequest>(4);
            }

            public PlayerIndex PlayerIndex { get { return _playerIndex; } }
            public UserAchievementState State { get { return _state; } set { _state = value; } }
            public List<UserAchievement> Awarded { get { return _awarded; } }
            public List<AchievementAwardRequest> WaitingForAward { get { return _waitingForAward; } }
            public List<AchievementAwardRequest> AwardPending { get { return _pending; } }

            UserAchievementState _state;

            private PlayerIndex _playerIndex;
            private List<UserAchievement> _awarded;
            private List<AchievementAwardRequest> _pending;
            private List<AchievementAwardRequest> _waitingForAward;
        }

        /// <summary>
        /// Fixed size, created in the constructor, with one entry per player slot.
        /// </summary>
        private UserAchievementData[] _achievementData;
        /// <summary>
        /// Descriptions in XML order; null until Load.
        /// </summary>
        private List<AchievementDescription> _achievementBank;

    }
}
