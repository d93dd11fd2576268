using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.Collections;
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Players;

namespace Fensavex.Framework.Core.Leaderboards 
{
    /// <summary>
    /// Built in the constructor, subscribed to events in Initialize, and driven entirely by posted
    /// events and public calls; Update adds nothing to the base component.
    /// </summary>
    public class LeaderboardComponent : GameComponent, ILeaderboardService
    {
        /// <summary>
        /// The three settings keys are prefixes: the per-board keys append the leaderboard id, so
        /// board 3 is stored under LeaderboardSettingsKey + "3" and LeaderboardResetDateSettingsKey
        /// + "3", while the gamertag key is used as is, once per player.
        /// </summary>
        private static readonly string LeaderboardSettingsKey = "__Leaderboards__";
        private static readonly string LeaderboardResetDateSettingsKey = "__LeaderboardResetDate__";
        private static readonly string LeaderboardGamerIdKey = "__LeaderboardGamerId__";
        //<playerid, gamertag>
        private Dictionary<int, string> _activeGamersGamerTags;
        /// <summary>
        /// Holds BeginReadLeaderboardData calls made while the player's data was not Ready; entries
        /// leave only through ProcessPendingLocalDataRequests once that player reaches Ready.
        /// </summary>
        private List<LeaderboardPendingLocalRequest> _pendingLocalReqList;
        /// <summary>
        /// Holds Initiate sends deferred because the local player's data was Reading; entries keep
        /// player IDs rather than objects and are resolved again when processed.
        /// </summary>
        private List<LeaderboardPendingSyncRequest> _pendingSyncReqList;
        private List<IPlayer> _alreadyKnownPlayers;
        /// <summary>
        /// Registered boards by id; its keys decide which boards are read from and saved to
        /// settings, and its MaxNumberOfRows values cap what is saved and what readers are told.
        /// </summary>
        private Dictionary<int, LeaderboardInfo> _leaderboards;
        /// <summary>
        /// One slot per player index, created once in the constructor and never replaced, so these
        /// objects can also serve as lock targets for the lifetime of the component.
        /// </summary>
        private LeaderboardData[] _leaderboardData;

        #region Public interface implementation
        /// <summary>
        /// The indexer assignment replaces an existing registration with the same id instead of
        /// throwing; the other overload behaves the same, keyed by leaderboardInfo.Id.
        /// </summary>
        public void RegisterLeaderboard(int id, ILeaderboardExpireController controller, int maxNumberOfRows)
        {
            _leaderboards[id] = new LeaderboardInfo(id, controller, maxNumberOfRows);
        }

        public void RegisterLeaderboard(LeaderboardInfo leaderboardInfo)
        {
            _leaderboards[leaderboardInfo.Id] = leaderboardInfo; //.add - ошибку выдавать должен
        }

        /// <summary>
        /// Removal affects only the registry: records already loaded for that id stay in each
        /// player's Records until the next reset, but they are no longer saved, because saving
        /// iterates the registry keys.
        /// </summary>
        public void UnregisterLeaderboard(int id)
        {
            if (!_leaderboards.ContainsKey(id))
            {
                throw new InvalidOperationException("selected leaderboard is not registered");
            }
            _leaderboards.Remove(id);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id that was never registered.
        /// </summary>
        public LeaderboardInfo GetLeaderboardById(int id)
        {
            return _leaderboards[id];
        }

        /// <summary>
        /// Enumerates the live dictionary values, so registering or unregistering a board while a
        /// caller walks this enumerator invalidates it.
        /// </summary>
        public IEnumerator<LeaderboardInfo> Leaderboards
        {
            get
            {
                return _leaderboards.Values.GetEnumerator();
            }
        }

        /// <summary>
        /// No read happens here: the data is either answered at once with a DataReady event or
        /// queued until the player's data loads.
        /// </summary>
        public void BeginReadLeaderboardData(PlayerIndex playerIndex, int leaderboardId, Object sender)
        {
            SendDataReadyEvent(playerIndex, leaderboardId, sender);            
        }

        /// <summary>
        /// Each key is a leaderboard id and each value is that player's new stat for it; null
        /// values and calls made before the data is Ready are dropped inside UpdatePlayerStats.
        /// </summary>
        public void WriteStats(PlayerIndex playerIndex, IPlayer player, Dictionary<int, IComparable> newStats)
        {
            foreach (int leaderboardId in newStats.Keys)
            {
                UpdatePlayerStats(playerIndex, player, leaderboardId, newStats[leaderboardId]);
            }
        }

        public void WriteStats(PlayerIndex playerIndex, IPlayer player, int leaderboardId, IComparable newStats)
        {
            UpdatePlayerStats(playerIndex, player, leaderboardId, newStats);
        }

        /// <summary>
        /// Does nothing unless the player's data is Ready, so stats written before a load or after
        /// a sign-out never reach storage.
        /// </summary>
        public void PersistStats(PlayerIndex playerIndex)
        {
            //save to disk            
            SaveLeaderboardData(playerIndex);
        }

        public int GetLeaderboardCount()
        {
            return _leaderboards.Count;
        }

        /// <summary>
        /// Walks the dictionary in its enumeration order, counting until index matches, so cost
        /// grows with the index; any index outside 0 to Count-1 ends with
        /// ArgumentOutOfRangeException.
        /// </summary>
        public LeaderboardInfo GetLeaderboardByIndex(int index)
        {
            int i = 0;
            foreach (KeyValuePair<int, LeaderboardInfo> kvp in _leaderboards)
            {
                if (i == index)
                    return kvp.Value;
                ++i;
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Returns the gamertag read from settings: empty string if none was stored, and null
        /// before this player's first successful load because the constructor never sets it.
        /// </summary>
        public string GetMyLeaderboardGamertag(PlayerIndex playerIndex)
        {
            return GetLeaderboardDataByPlayerIndex(playerIndex).GamerTag;
        }
        #endregion Public interface implementation
		

        /// <summary>
        /// Per-player storage is allocated here so that every lookup by PlayerIndex works even
        /// before Initialize; event subscription waits for Initialize.
        /// </summary>
        public LeaderboardComponent(Game game) : base(game)
        {
            _pendingLocalReqList = new List<LeaderboardPendingLocalRequest>(8);
            _pendingSyncReqList = new List<LeaderboardPendingSyncRequest>(8);
            _leaderboards = new Dictionary<int, LeaderboardInfo>(8);
            _alreadyKnownPlayers = new List<IPlayer>(8);
            _activeGamersGamerTags = new Dictionary<int, string>(8);
            InitializeLeaderboardData();
        }

        #region Overrides
        public override void Initialize()
        {
            base.Initialize();
            // From this point settings, sign-in, lobby and synchronization events reach the
            // handlers below.
            SubscribeToEvents();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        #endregion Overrides

        #region Initialization
        /// <summary>
        /// Slot i is created for (PlayerIndex)i, so GetLeaderboardDataByPlayerIndex can index the
        /// array directly by the enum value.
        /// </summary>
        private void InitializeLeaderboardData()
        {
            _leaderboardData = new LeaderboardData[UsefulConstants.MaxPlayerCount];
            for (int i = 0; i < UsefulConstants.MaxPlayerCount; ++i)
            {
                _leaderboardData[i] = new LeaderboardData((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Runs synchronously: it marks the data Reading, fills GamerTag, Records and LastResetDate
        /// from settings for every registered board, marks it Ready, and only then answers the
        /// queued requests.
        /// </summary>
        private void ReadSavedLeaderboardData(PlayerIndex playerIndex)
        {
            LeaderboardData data = GetLeaderboardDataByPlayerIndex(playerIndex);
            data.State = LeaderboardDataState.Reading;
            // load the leaderboards if they already exist
            IUserSettingsService userSettingsService = (IUserSettingsService)GameServiceHelper.GetService(typeof(IUserSettingsService));

            string gamertag = null;
            userSettingsService.Get<string>(playerIndex, LeaderboardGamerIdKey, ref gamertag);
            // A gamertag still null after Get becomes empty string, so GamerTag is never null once
            // a load has run.
            if (gamertag == null)
            {
                gamertag = string.Empty;
            }
            data.GamerTag = gamertag;

            foreach (int leaderboardId in _leaderboards.Keys)
            {
                LeaderboardRecord[] records = null;
                // If Get leaves this value as initialized, the board is judged by the expire
                // controller as if it had just been reset.
                DateTime lastResetDate = DateTime.Now;
                userSettingsService.Get<LeaderboardRecord[]>(playerIndex, LeaderboardSettingsKey + leaderboardId.ToString(), ref records);
                userSettingsService.Get<DateTime>(playerIndex, LeaderboardResetDateSettingsKey + leaderboardId.ToString(), ref lastResetDate);

                // A missing stored array becomes an empty one, so every registered board has a
                // non-null entry after loading.
                if (records == null)
                {
                    records = new LeaderboardRecord[0];
                }

                bool expired = _leaderboards[leaderboardId].ExpireController.IsExpired(lastResetDate);

                // An expired board starts empty with the reset date set to now; the stored records
                // are not removed from settings until the next save overwrites them.
                if (expired)
                {
                    data.Records[leaderboardId] = new LeaderboardRecord[0];
                    data.LastResetDate[leaderboardId] = DateTime.Now;
                }
                else
                {
                    data.Records[leaderboardId] = records;
                    data.LastResetDate[leaderboardId] = lastResetDate;
                }
            }
            // State must become Ready before the drains below, because both drains only act on
            // data in the Ready state.
            data.State = LeaderboardDataState.Ready;
            ProcessPendingLocalDataRequests();//all is ready to answer local requests
            ProcessPendingSyncRequests();//but maybe we have some mistakes? let's fix them =)
        }

        #endregion Initialization

        #region LeaderboardData management
        /// <summary>
        /// Saving is skipped silently when the data is not Ready. Boards longer than their row
        /// limit are saved trimmed, but the in-memory array keeps every record.
        /// </summary>
        private void SaveLeaderboardData(PlayerIndex playerIndex)
        {
            LeaderboardData data = GetLeaderboardDataByPlayerIndex(playerIndex);
            if (LeaderboardDataState.Ready != data.State)
            {
                return;
            }
            IUserSettingsService us = (IUserSettingsService)GameServiceHelper.GetService(typeof(IUserSettingsService));
            us.Set(playerIndex, LeaderboardGamerIdKey, data.GamerTag);
            // Reading Records[leaderboardId] throws KeyNotFoundException for a board registered
            // after this player's data was loaded.
            foreach (int leaderboardId in _leaderboards.Keys)
            {
                var save = data.Records[leaderboardId];
                int maxRows = _leaderboards[leaderboardId].MaxNumberOfRows;
                // Example: MaxNumberOfRows 10 with 14 records sorts a copy using
                // LeaderboardRecord's own ordering and saves its first 10; with 10 or fewer
                // records the array is saved unsorted.
                if (maxRows < save.Length)
                {
                    List<LeaderboardRecord> list = new List<LeaderboardRecord>();
                    list.AddRange(save);
                    list.Sort();
                    save = (list.GetRange(0, maxRows)).ToArray();
                }
                us.Set(playerIndex, LeaderboardSettingsKey + leaderboardId.ToString(), save);
                us.Set(playerIndex, LeaderboardResetDateSettingsKey + leaderboardId.ToString(), data.LastResetDate[leaderboardId]);
            }
            // The Set calls only stage the values; this Save on the persist service is the step
            // that writes this player's settings.
            IUserSettingsPersistService persist = (IUserSettingsPersistService)GameServiceHelper.GetService(typeof(IUserSettingsPersistService));
            persist.Save(playerIndex);
        }

        /// <summary>
        /// Writes are ignored unless the data is Ready. The record key is player.Name rather than
        /// the GamerTag read from settings, and DataUpdate merges skip records whose gamertag
        /// equals the receiving player's Name.
        /// </summary>
        private void UpdatePlayerStats(PlayerIndex playerIndex, IPlayer player, int leaderboardId, IComparable newStats)
        {
            LeaderboardData data = GetLeaderboardDataByPlayerIndex(playerIndex);
            if (LeaderboardDataState.Ready == data.State)
            {
                if (null == newStats)
                {
                    return;
                }
                // Takes the same per-player lock as the sync code, so a stats update and a sync
                // snapshot or merge of the same player's data do not interleave.
                lock (data)
                {
                    UpdateStatsInLB(playerIndex, leaderboardId, data, player.Name, newStats);
                }
            }
        }

        /// <summary>
        /// Updates the first record with a matching gamertag in place; otherwise it builds a new
        /// array one longer, for example 3 records plus a new gamertag become 4, and stores it back
        /// under the board id.
        /// </summary>
        private void UpdateStatsInLB(PlayerIndex playerIndex, int leaderboardId, LeaderboardData leaderboardData, string gamerTag, IComparable stats)
        {
            bool updated = false;
            LeaderboardRecord[] leaderboard = leaderboardData.Records[leaderboardId];
            int i;
            for (i = 0; i < leaderboard.Length; i++)
            {
                if (leaderboard[i].GamerTag == gamerTag)
                {
                    leaderboard[i].GamerStats = stats;
                    // LastSyncDate is stored in UTC and is what TimeComparer compares during sync,
                    // so the most recent write to a record wins when two consoles disagree.
                    leaderboard[i].LastSyncDate = DateTime.Now.ToUniversalTime();
                    updated = true;
                    break;
                }
            }
            if (!updated)
            {
                List<LeaderboardRecord> list = new List<LeaderboardRecord>();
                list.AddRange(leaderboardData.Records[leaderboardId]);
                LeaderboardRecord newRecord = new LeaderboardRecord();
                newRecord.GamerStats = stats;
                newRecord.GamerTag = gamerTag;
                newRecord.LastSyncDate = DateTime.Now.ToUniversalTime();
                list.Add(newRecord);
                leaderboard = list.ToArray();
            }
            // Needed for the append path, which builds a new array; for an in-place update it
            // stores the same array again.
            leaderboardData.Records[leaderboardId] = leaderboard;
        }

        /// <summary>
        /// Clears Records and returns the state to None but keeps GamerTag and LastResetDate, so
        /// until the next load writes are dropped, reads are queued and sync messages are ignored.
        /// </summary>
        private void ResetLeaderboardDataState(PlayerIndex playerIndex)
        {
            LeaderboardData leaderboard = GetLeaderboardDataByPlayerIndex(playerIndex);
            leaderboard.State = LeaderboardDataState.None;
            leaderboard.Records.Clear();
        }
        #endregion LeaderboardData management

        #region Storage utilities
        /// <summary>
        /// storage for a leaderboard data must allocated before using
        /// every player's data must be allocated a permanent place in memory, only initialized once
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        private LeaderboardData GetLeaderboardDataByPlayerIndex(PlayerIndex playerIndex)
        {
            // The enum value is used as the array index, so an index at or beyond MaxPlayerCount
            // throws IndexOutOfRangeException.
            return _leaderboardData[(int)playerIndex];
        }

        #endregion Storage utilities

        #region Sync utilities
        /// <summary>
        /// can be used after Event.UserSettingsEvent.LoadCompleteEvent
        /// </summary>
        /// <param name="playerIndex"></param>
        private void ClearDataRequestsByPlayerIndex(PlayerIndex playerIndex)
        {
            _pendingLocalReqList.RemoveAll(
                    new RequestPlayerLeftCondition(playerIndex).PlayerPredicate);
            _pendingSyncReqList.RemoveAll(
                    new SyncRequestPlayerLeftCondition(playerIndex).PlayerPredicate);
        }

        #endregion

		
        #region network lobby utilities
        private string GetPlayerGamerTag(IPlayer player)
        {
            return _activeGamersGamerTags[player.ID];
        }

        /// <summary>
        /// even if DataReadyEvent is not captured by the local player, it still must have appropriate gamertag here
        /// because it will be replied to DataNeeded message
        /// </summary>
        private void AddPlayerToActive(IPlayer player, string gamerTag, bool isLocal)
        {
            // Only ILivePlayer instances are recorded. For a local player the gamertag comes from
            // its own loaded data and the gamerTag argument is ignored; for a remote player the
            // argument is stored, replacing any earlier value for that ID.
            var livePlayer = player as ILivePlayer;
            if (null != livePlayer)
            {
                if (isLocal)
                {
                    var localGamer = livePlayer.LiveGamer as LocalNetworkGamer;
                    if (null != localGamer)
                    {
                        PlayerIndex pIndex = localGamer.SignedInGamer.PlayerIndex;
                        // This is the settings gamertag for that signed-in player index, which is
                        // null if this player's data has not been loaded yet.
                        _activeGamersGamerTags[player.ID] = GetLeaderboardDataByPlayerIndex(pIndex).GamerTag;
                    }
                }
                else
                {
                    _activeGamersGamerTags[player.ID] = gamerTag;
                }
            }
        }

        /// <summary>
        /// Resolves the gamer to a player by a shared ID; if no player is found, the null reference
        /// fails the ILivePlayer cast and nothing is recorded.
        /// </summary>
        private void AddPlayerToActive(NetworkGamer gamer, string gamerTag, bool isLocal)
        {
            var playerContainer = GameServices<IPlayerContainer>.GetService();
            IPlayer player = playerContainer.FindPlayerByID(gamer.Id);
            AddPlayerToActive(player, gamerTag, isLocal);
        }
        
        private void RemovePlayerFromActive(NetworkGamer gamer)
        {
            // Dictionary.Remove returns false without throwing when the ID was never added.
            _activeGamersGamerTags.Remove(gamer.Id);
        }
        #endregion network lobby utilities

        #region Event subscription
        /// <summary>
        /// All handlers are registered against this instance, so UnsubscribeAll(this) detaches
        /// every one of them in a single call.
        /// </summary>
        private void SubscribeToEvents()
        {
            IEventService es = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

            es.Subscribe(UserSettingsEvents.UserSettingsLoadResult, this, new EventDelegate(OnUserSettingsReady));
            es.Subscribe(GamerEvent.GamerSignedOut, this, new EventDelegate(OnPlayerSignedOut));

            es.Subscribe(MatchMakingEvent.LobbyPlayerJoined, this, new EventDelegate(OnLobbyPlayerJoined));
            es.Subscribe(MatchMakingEvent.NetworkGamerLeft, this, new EventDelegate(OnLobbyPlayerLeft));

            es.Subscribe(LeaderboardEvent.Leaderboard_Synchronization_Initiate, this, new EventDelegate(OnSynchronizationInitiate));
            es.Subscribe(LeaderboardEvent.Leaderboard_Synchronization_DataNeeded, this, new EventDelegate(OnSynchronizationDataNeeded));
            es.Subscribe(LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, this, new EventDelegate(OnSynchronizationDataReady));
        }

        private void UnsubscribeFromEvents()
        {
            IEventService es = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            es.UnsubscribeAll(this);
        }
        #endregion Event subscription

        #region Event handling
        /// <summary>
        /// Throws if the arguments are not UserSettingsEventArgs. A failed load leaves the current
        /// data untouched; a successful one resets and reloads, which also discards stats written
        /// since the previous load.
        /// </summary>
        private void OnUserSettingsReady(EventID eventID, object sender, EventComponentArgs eventArgs)
        {
            var uArgs = eventArgs as UserSettingsEventArgs;
            if (null == uArgs)
            {
                throw new ArgumentException("Wrong arguments in OnUserSettingsReady");
            }
            if (uArgs.Result)
            {
                // The same lock on the shared array guards the reset in OnPlayerSignedOut, so a
                // sign-out and a reload of player data do not interleave their resets.
                lock (_leaderboardData)
                {
                    ResetLeaderboardDataState(uArgs.PlayerIndex);
                }
                ReadSavedLeaderboardData(uArgs.PlayerIndex);
                ProcessPendingLocalDataRequests();
            }
        }

        /// <summary>
        /// After sign-out, pending sync requests for this player are dropped the next time they are
        /// processed, because they then see the None state. Pending local reads stay queued until
        /// this index loads again.
        /// </summary>
        private void OnPlayerSignedOut(EventID eventID, object sender, EventComponentArgs eventArgs)
        {
            lock (_leaderboardData)
            {
                ResetLeaderboardDataState(((SignInChangedEventArgs)eventArgs).Gamer.PlayerIndex);
            }
        }

        /// <summary>
        /// Only local joiners act here: each records its own gamertag and starts sync with every
        /// remote player already present. A remote joiner is expected to start sync from its own
        /// console.
        /// </summary>
        private void OnLobbyPlayerJoined(EventID eventID, object sender, EventComponentArgs eventArgs)
        {
            NetworkPlayerStatusChangedEventArgs newPlayer =
                (NetworkPlayerStatusChangedEventArgs)eventArgs;
            if (newPlayer.Gamer.IsLocal)
            {
                AddPlayerToActive(newPlayer.Gamer, newPlayer.GamerTag, true);
                InitiateSynchronizingLeaderboardData(newPlayer.Gamer);
            }
        }

        /// <summary>
        /// Only the gamertag map is updated; pending requests that name this gamer stay in their
        /// lists.
        /// </summary>
        private void OnLobbyPlayerLeft(EventID eventID, object sender, EventComponentArgs eventArgs)
        {
            NetworkPlayerStatusChangedEventArgs oldPlayer =
                (NetworkPlayerStatusChangedEventArgs)eventArgs;
            RemovePlayerFromActive(oldPlayer.Gamer);
        }

        /// <summary>
        /// step 1(delivered by innitiate request)
        /// for purposes of simplicity
        /// we assume, that: 
        /// - leaderboard synchronization is only one record time atomic
        /// - there is no any different message interfering with sync process between two players
        /// </summary>
        /// <param name="gamer"></param>
        private void InitiateSynchronizingLeaderboardData(NetworkGamer gamer)
        {
            IPlayerContainer pcont = GameServices<IPlayerContainer>.GetService();

            // The joining gamer's ID is used to find its player, which becomes the sender of every
            // Initiate below.
            IPlayer localPlayer = pcont.FindPlayerByID(gamer.Id);

            // Players that are not live, or whose gamer is local, are skipped, so each remote
            // player receives one Initiate from this local player.
            for (int i = 0; i < pcont.Count; ++i)
            {
                IPlayer networkPlayer = pcont.GetPlayerByIndex(i);
                ILivePlayer livePlayer = networkPlayer as ILivePlayer;
                NetworkGamer networkGamer = (null != livePlayer) ? livePlayer.LiveGamer as NetworkGamer : null;
                if (null != networkGamer && !networkGamer.IsLocal)
                {
                    InitiateSynchronizingLeaderboardData(localPlayer, networkPlayer);
                }
            }
        }

        /// <summary>
        /// Ready data is sent at once, Reading data is deferred to the pending sync list, and None
        /// data sends nothing, so that pair is not synchronized until another join triggers it.
        /// </summary>
        private void InitiateSynchronizingLeaderboardData(IPlayer localPlayer, IPlayer networkPlayer)
        {
            //send innitiate request with our records
            var livePlayer =  localPlayer as ILivePlayer;
            if (null != livePlayer)
            {
                var localGamer = livePlayer.LiveGamer as LocalNetworkGamer;
                if (null != localGamer)
                {
                    PlayerIndex localIndex = localGamer.SignedInGamer.PlayerIndex;
                    LeaderboardData leaderboardData = GetLeaderboardDataByPlayerIndex(localIndex);
                    if (leaderboardData.State == LeaderboardDataState.Ready)
                    {
                       
                        // The snapshot covers every board present in this player's Records, not
                        // only the boards currently registered.
                        LeaderboardSyncInitiateArgs args = PrepareToSynchronization(leaderboardData);
                        IMessagingService ms = GameServices<IMessagingService>.GetService();
                        ms.PostMessage(localPlayer, networkPlayer,
                            LeaderboardEvent.Leaderboard_Synchronization_Initiate, args);
                        
                    }
                    else if(leaderboardData.State == LeaderboardDataState.Reading)
                    {
                        // Only IDs are kept; ProcessPendingSyncRequests looks both players up
                        // again and builds the message from the data as it is at that later time.
                        LeaderboardPendingSyncRequest request = new LeaderboardPendingSyncRequest();
                        request.LocalPlayerID = localPlayer.ID;
                        request.NetworkPlayerID = networkPlayer.ID;
                        _pendingSyncReqList.Add(request);
                    }

                }
            }
        }

        /// <summary>
        /// Copies each record through LeaderboardSyncRecord.PrepareFrom under the player's lock, so
        /// the message holds a snapshot taken at one moment rather than the live arrays.
        /// </summary>
        private LeaderboardSyncInitiateArgs PrepareToSynchronization(LeaderboardData data)
        {
            LeaderboardSyncInitiateArgs result = new LeaderboardSyncInitiateArgs();
            Dictionary<int, LeaderboardSyncRecord[]> tempRecords = new Dictionary<int, LeaderboardSyncRecord[]>();

            result.GamerTag = data.GamerTag;
            lock (data)
            {
                foreach (int leaderboardID in data.Records.Keys)
                {
                    LeaderboardRecord[] ourRecords = data.Records[leaderboardID];
                    LeaderboardSyncRecord[] records = new LeaderboardSyncRecord[ourRecords.Length];
                    for (int i = 0; i < ourRecords.Length; ++i)
                    {
                        records[i] = LeaderboardSyncRecord.PrepareFrom(ourRecords[i]);
                    }
                    tempRecords[leaderboardID] = records;
                }
            }
            // Messages carry boards in a Hashtable keyed by board id with typed arrays as values;
            // receivers cast each value back to its array type.
            result.Records = new Hashtable(tempRecords);
            return result;
        }

        /// <summary>
        /// here we responding to local player
        /// innitiateArgs - is the requst to local player
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnSynchronizationInitiate(EventID eventID, object sender, EventComponentArgs eventArgs)
        {
            // The cast throws InvalidCastException if this event arrives with arguments other than
            // NetworkMessageEventArgs; the same holds for the other two sync handlers.
            NetworkMessageEventArgs netArgs = 
                (NetworkMessageEventArgs)eventArgs;
            ProcessInitiateSynchronizationRequest(netArgs.From, netArgs.To, 
                (LeaderboardSyncInitiateArgs)netArgs.Args);
        }

        /// <summary>
        /// Answers an Initiate addressed to a local player; messages for other players are ignored,
        /// and the sender's gamertag is recorded even when no answer follows.
        /// </summary>
        private void ProcessInitiateSynchronizationRequest(IPlayer from, IPlayer to, 
            LeaderboardSyncInitiateArgs args)
        {
            // Requires the receiver to be an ILivePlayer whose LiveGamer is a NetworkGamer;
            // otherwise a chained cast yields null and the property access throws
            // NullReferenceException.
            if (!((to as ILivePlayer).LiveGamer as NetworkGamer).IsLocal)
            {
                return;
            }
            AddPlayerToActive(from, args.GamerTag, false);
            LeaderboardData toData =
                GetLeaderboardDataByPlayerIndex(((to as ILivePlayer).LiveGamer as LocalNetworkGamer).SignedInGamer.PlayerIndex);
            // Boards not loaded yet (or dropped at sign-out) have nothing to compare, so the
            // request goes unanswered.
            if (toData.State != LeaderboardDataState.Ready)
            {
                return;
            }

            LeaderboardSyncDataReadyArgs dataReadyArgs;
            LeaderboardSyncDataNeededArgs dataNeededArgs;
            // Builds both replies in one pass under this player's lock, so the records offered and
            // the gamertags requested come from the same snapshot.
            PrepareSynchronizationResult(toData, args, out dataReadyArgs, out dataNeededArgs);

            IMessagingService ms = GameServices<IMessagingService>.GetService();
            //response and request
            ms.PostMessage(to, from, LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, dataReadyArgs);
            ms.PostMessage(to, from, LeaderboardEvent.Leaderboard_Synchronization_DataNeeded, dataNeededArgs);
            
        }
        
        /// <summary>
        /// Example: we hold A at 10:00 and B at 05:00, and the initiator sent A at 08:00, B at
        /// 07:00 and C at 03:00. A is ours and newer, so it goes into DataUpdate; B is theirs and
        /// newer, and C is unknown to us, so both go into DataNeeded.
        /// </summary>
        private void PrepareSynchronizationResult(LeaderboardData dataSrc,
            LeaderboardSyncInitiateArgs dataSync, out LeaderboardSyncDataReadyArgs dataReadyArgs,
            out LeaderboardSyncDataNeededArgs dataNeededArgs)
        {
            dataReadyArgs = new LeaderboardSyncDataReadyArgs();
            dataNeededArgs = new LeaderboardSyncDataNeededArgs();

            dataNeededArgs.Records = new Hashtable();
            dataReadyArgs.Records = new Hashtable();

            dataNeededArgs.GamerTag = dataSrc.GamerTag;
            dataReadyArgs.GamerTag = dataSrc.GamerTag;

            lock (dataSrc)
            {
                foreach (int leaderboardID in dataSync.Records.Keys)
                {
                    List<string> neededGamerTags = new List<string>(8);
                    List<LeaderboardRecord> recordsForSending = new List<LeaderboardRecord>(8);
                    // Each board id in the message must also exist in this player's Records, or
                    // ReviseRecord throws KeyNotFoundException; both consoles therefore need the
                    // same boards registered before their data loads.
                    LeaderboardSyncRecord[] syncRecords = (LeaderboardSyncRecord[])dataSync.Records[leaderboardID];
                    for (int i = 0; i < syncRecords.Length; ++i)
                    {
                        //if request
                        if (dataSrc.ReviseRecord(leaderboardID, syncRecords[i], ref recordsForSending) == TimeReviseAction.Request)
                        {
                            //add it to recordswithout data
                            neededGamerTags.Add(syncRecords[i].GamerTag);
                        }
                    }
                    
                    // Adds our records for gamertags the initiator did not send at all, which the
                    // per-record comparison above cannot see.
                    dataSrc.ExpandRecordsForSending(leaderboardID, syncRecords, ref recordsForSending);
                    
                    //prepare messages
                    dataNeededArgs.Records.Add(leaderboardID, neededGamerTags.ToArray());
                    // Keys come from another Hashtable's key set and so are distinct, which keeps
                    // Add from throwing on a duplicate key.
                    dataReadyArgs.Records.Add(leaderboardID, recordsForSending.ToArray());
                }
            }
        }

        private void OnSynchronizationDataReady(EventID eventID, object sender, EventComponentArgs eventArgs)
        {
            NetworkMessageEventArgs netArgs =
                (NetworkMessageEventArgs)eventArgs;
            // DataUpdate arrives both as the direct reply to an Initiate and as the answer to a
            // DataNeeded, and both cases are merged the same way.
            ProcessDataReadyRequest(netArgs.From, netArgs.To,
                (LeaderboardSyncDataReadyArgs)netArgs.Args);
        }

        /// <summary>
        /// received from DataNeeded message
        /// </summary>
        private void ProcessDataReadyRequest(IPlayer from, IPlayer to,
            LeaderboardSyncDataReadyArgs dataReadyArgs)
        {
            // Only the receiving local player merges, and only when its data is Ready; the
            // sender's gamertag is still recorded before the state check.
            if (!((to as ILivePlayer).LiveGamer as NetworkGamer).IsLocal)
            {
                return;
            }
            AddPlayerToActive(from, dataReadyArgs.GamerTag, false);
            LeaderboardData toData =
                GetLeaderboardDataByPlayerIndex(((to as ILivePlayer).LiveGamer as LocalNetworkGamer).SignedInGamer.PlayerIndex);
            // As in the initiate handler, boards not loaded (or dropped at sign-out) take nothing.
            if (toData.State != LeaderboardDataState.Ready)
            {
                return;
            }

            lock (toData)
            {
                foreach (int leaderboardID in dataReadyArgs.Records.Keys)
                {
                    List<LeaderboardRecord> records = new List<LeaderboardRecord>(8);
                    // The merge starts from a copy of the current records, and only these original
                    // entries are searched for replacement; records appended during this message
                    // are not searched.
                    records.AddRange(toData.Records[leaderboardID]);
                    int oldRecordsCount = records.Count;

                    LeaderboardRecord[] newRecords =
                        (LeaderboardRecord[])dataReadyArgs.Records[leaderboardID];

                    for (int i = 0; i < newRecords.Length; ++i)
                    {
                        // Records carrying the receiving player's own Name are never taken from
                        // the network, so this console keeps its own stats.
                        if (!(to.Name == newRecords[i].GamerTag))//!!!притворство, мне стыдно за этот код!!! но единственный способ разобраться с ремонтом это бифпробелс...
                        {
                            bool replaced = false;
                            for (int j = 0; j < oldRecordsCount; ++j)
                            {
                                if (records[j].GamerTag == newRecords[i].GamerTag)
                                {
                                    // The incoming record replaces the local one with no timestamp
                                    // check here; the comparison already happened on the sending
                                    // side.
                                    records[j] = newRecords[i];
                                    replaced = true;
                                    break;
                                }
                            }
                            if (!replaced)
                            {
                                records.Add(newRecords[i]);
                            }
                        }
                    }

                    // The merged list replaces the board's array, so anyone still holding the
                    // previous array keeps its older contents.
                    toData.Records[leaderboardID] = records.ToArray();
                }
            }
        }

        /// <summary>
        /// "please send me records for these gamers 0_0
        /// or "hey, i thought you have them already? sorry"
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnSynchronizationDataNeeded(EventID eventID, object sender, EventComponentArgs eventArgs)
        {
            NetworkMessageEventArgs netArgs =
                (NetworkMessageEventArgs)eventArgs;
            ProcessDataNeededRequest(netArgs.From, netArgs.To,
                (LeaderboardSyncDataNeededArgs)netArgs.Args);
        }

        private void ProcessDataNeededRequest(IPlayer from, IPlayer to,
            LeaderboardSyncDataNeededArgs dataNeededArgs)
        {
            if (!((to as ILivePlayer).LiveGamer as NetworkGamer).IsLocal)
            {
                return;
            }
            // The requester's gamertag is recorded before the state check, as in the other
            // handlers.
            AddPlayerToActive(from, dataNeededArgs.GamerTag, false);
            LeaderboardData toData =
                GetLeaderboardDataByPlayerIndex(((to as ILivePlayer).LiveGamer as LocalNetworkGamer).SignedInGamer.PlayerIndex);
            // Boards not loaded (or dropped at sign-out) have no records to send.
            if (toData.State != LeaderboardDataState.Ready)
            {
                return;
            }

            // The answer reuses DataUpdate, so the requester merges it in ProcessDataReadyRequest
            // and the exchange ends there.
            LeaderboardSyncDataReadyArgs dataReadyArgs = new LeaderboardSyncDataReadyArgs();
            dataReadyArgs.Records = new Hashtable();
            dataReadyArgs.GamerTag = toData.GamerTag;

            lock (toData)
            {
                foreach (int leaderboardID in dataNeededArgs.Records.Keys)
                {
                    List<LeaderboardRecord> recordsForSending = new List<LeaderboardRecord>();
                    string[] neededGamerTags = (string[])dataNeededArgs.Records[leaderboardID];

                    for (int i = 0; i < neededGamerTags.Length; ++i)
                    {
                        // GetRecord throws InvalidOperationException if a requested gamertag is no
                        // longer on this board, which can happen if this data was reset and
                        // reloaded between Initiate and DataNeeded.
                        recordsForSending.Add(toData.GetRecord(leaderboardID, neededGamerTags[i]));
                    }

                    dataReadyArgs.Records.Add(leaderboardID, recordsForSending.ToArray());
                }
            }
            {
                //send records
                IMessagingService ms = GameServices<IMessagingService>.GetService();
                ms.PostMessage(to, from, LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, dataReadyArgs);
            }
        }
        #endregion Event handling

        //dude please forgive me this awfulness, not enough time 
        private void SendDataReadyEvent(PlayerIndex playerIndex, int leaderboardId, Object sender)
        {
            // When Ready, the DataReady event carries the board's current array itself, not a
            // copy, together with MaxNumberOfRows, so trimming is left to the receiver; otherwise
            // the request is queued.
            LeaderboardData data = GetLeaderboardDataByPlayerIndex(playerIndex);
            lock (data)
            {
                if (data.State == LeaderboardDataState.Ready)
                {
                    IEventService es = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

                    LeaderboardDataReadyArgs args = new LeaderboardDataReadyArgs();
                    args.PlayerIndex = playerIndex;
                    args.LeaderboardId = leaderboardId;
                    // Both lookups throw KeyNotFoundException for a board id that is not
                    // registered or not loaded for this player.
                    args.MaxNumberOfRows = _leaderboards[leaderboardId].MaxNumberOfRows;
                    args.Records = data.Records[leaderboardId];
                    args.Sender = sender;

                    es.PostEvent(LeaderboardEvent.Leaderboard_DataReady, this, args);                    
                }
                else
                {
                    // Requests are appended without a duplicate check, so each early call produces
                    // its own DataReady once the data loads.
                    LeaderboardPendingLocalRequest request = new LeaderboardPendingLocalRequest();
                    request.PlayerIndex = playerIndex;
                    request.LeaderboardID = leaderboardId;
                    request.Sender = sender;
                    _pendingLocalReqList.Add(request);
                }
            }
        }

        #region Ups utilites
        /// <summary>
        /// Requests whose player is Ready are answered and marked; others stay. Answering cannot
        /// add to the list, because SendDataReadyEvent queues only when the data is not Ready, so
        /// the list length is fixed during the loop.
        /// </summary>
        private void ProcessPendingLocalDataRequests()
        {
            if (_pendingLocalReqList.Count > 0)
            {
                for (int i = 0; i < _pendingLocalReqList.Count; ++i)
                {
                    LeaderboardData data = GetLeaderboardDataByPlayerIndex(_pendingLocalReqList[i].PlayerIndex);

                    if (data.State == LeaderboardDataState.Ready)
                    {
                        LeaderboardPendingLocalRequest request = _pendingLocalReqList[i];
                        SendDataReadyEvent(request.PlayerIndex, request.LeaderboardID, request.Sender);
                        request.Processed = true;
                        _pendingLocalReqList[i] = request;
					}
				}
                // Processed entries are removed after the loop, so indices stay valid while the
                // loop runs.
                _pendingLocalReqList.RemoveAll(RequestProcessedCondition.ProcessedPredicate);
			}
        }

        /// <summary>
        /// Ready pairs get their Initiate and are dropped; None pairs are dropped unsent; Reading
        /// pairs stay queued for a later drain.
        /// </summary>
        private void ProcessPendingSyncRequests()
        {
            if(_pendingSyncReqList.Count > 0)
            {
                for (int i = 0; i < _pendingSyncReqList.Count; ++i)
                {
                    LeaderboardPendingSyncRequest request = _pendingSyncReqList[i];
                    IPlayerContainer plCont = GameServices<IPlayerContainer>.GetService();
                    IPlayer localPlayer = plCont.GetPlayerByIndex(
                                plCont.GetPlayerIndexByID(request.LocalPlayerID));
                    IPlayer networkPlayer = plCont.GetPlayerByIndex(
                                plCont.GetPlayerIndexByID(request.NetworkPlayerID));

                    ILivePlayer livePlayer = localPlayer as ILivePlayer;
                    // The local player must still be a live player with a LocalNetworkGamer;
                    // otherwise a cast yields null and the property access throws
                    // NullReferenceException.
                    PlayerIndex localPlayerIndex =
                        (livePlayer.LiveGamer as LocalNetworkGamer).SignedInGamer.PlayerIndex;

                    LeaderboardData leaderboardData = GetLeaderboardDataByPlayerIndex(localPlayerIndex);

                    if (leaderboardData.State == LeaderboardDataState.Ready)
                    {
                        LeaderboardSyncInitiateArgs args = PrepareToSynchronization(leaderboardData);
                        IMessagingService ms = GameServices<IMessagingService>.GetService();
                        ms.PostMessage(localPlayer, networkPlayer,
                            LeaderboardEvent.Leaderboard_Synchronization_Initiate, args);
                        request.Processed = true;
                    }
                    else if (leaderboardData.State == LeaderboardDataState.None)
                    {
                        // Data in None was reset by sign-out or never loaded, so the deferred
                        // Initiate is discarded rather than kept indefinitely.
                        request.Processed = true;
                    }
                }
                _pendingSyncReqList.RemoveAll(SyncRequestProcessedCondition.ProcessedPredicate);
            }
        }
        #endregion Ups utilites
        

        #region LeaderboardData decl
        /// <summary>
        /// None holds at construction and after reset, Reading lasts only while
        /// ReadSavedLeaderboardData runs, and Ready holds after a successful load.
        /// </summary>
        enum LeaderboardDataState
        {
            None,
            
            Reading,
            
            Ready
        }

        /// <summary>
        /// One instance per player index holds that player's boards, gamertag and reset dates; the
        /// component also locks on it to serialize updates, sync snapshots and merges.
        /// </summary>
        private class LeaderboardData
        {
            private PlayerIndex _playerIndex;

            private LeaderboardDataState _state;

            /// <summary>
            /// Keyed by leaderboard id; each value is an unsorted array holding at most one record
            /// per gamertag when updates go through UpdateStatsInLB.
            /// </summary>
            private Dictionary<int, LeaderboardRecord[]> _records;

            /// <summary>
            /// GamerTag is left null here and set only by a load; Records and LastResetDate start
            /// empty.
            /// </summary>
            public LeaderboardData(PlayerIndex playerIndex)
            {
                _playerIndex = playerIndex;
                _state = LeaderboardDataState.None;
                _records = new Dictionary<int, LeaderboardRecord[]>();
                LastResetDate = new Dictionary<int, DateTime>();
            }

            public PlayerIndex PlayerIndex
            {
                get
                {
                    return _playerIndex;
                }
            }

            public LeaderboardDataState State
            {
                get
                {
                    return _state;
                }
                set
                {
                    _state = value;
                }
            }

            /// <summary>
            /// ключ - leaderboard id, содержится - все, что нужно
            /// </summary>
            public Dictionary<int, LeaderboardRecord[]> Records
            {
                get
                {
                    return _records;
                }
                set
                {
                    _records = value;
                }
            }

            /// <summary>
            /// содержится дата последнего сброса рекорда по ид лидерборда
            /// </summary>
            public Dictionary<int, DateTime> LastResetDate { get; set; }

            /// <summary>
            /// The gamertag sent in sync messages and recorded for local players in the active map;
            /// merges compare incoming records with the receiver's Name, not with this value.
            /// </summary>
            public string GamerTag { get; set; }

            /// <summary>
            /// logic: give [need to send recordsForSending] records with actual data but(s) older than remote one
            /// ask for ones mine are older than remote
            /// it is more safe variant - attacker can afford to send fake more actual record, but can't distort boards by sending
            /// older ones
            /// </summary>
            public TimeReviseAction ReviseRecord(int leaderboardID, LeaderboardSyncRecord record, 
                ref List<LeaderboardRecord> recordsForSending)
            {
                // The first record with the same gamertag decides the outcome through
                // TimeComparer; a gamertag missing from our board yields Request. The board id
                // must exist or the indexer throws.
                for (int i = 0; i < _records[leaderboardID].Length; ++i)
                {
                    //found requested gamer on our leaderboard
                    if (record.GamerTag == _records[leaderboardID][i].GamerTag)
                    {
						//LESSER is more resent (00:00:00 - 01.01.01 -- 10:00:00 - 01.01.01) < 0
                        TimeReviseAction analyzeResult = TimeComparer.AnalyzeTime(_records[leaderboardID][i].LastSyncDate,
                            record.LastSyncDate);

                        //add record with recent datachanges for sending
                        if (TimeReviseAction.Sending == analyzeResult)
                        {
                            // Only Sending adds our record; Pass adds nothing and Request leaves
                            // the gamertag to be asked for by the caller.
                            recordsForSending.Add(_records[leaderboardID][i]);
                        }

                        //return action
                        return analyzeResult;
                    }
                }
                //no such gamer in our leaderboard
                return TimeReviseAction.Request;
            }

            /// <summary>
            /// Example: we hold A, B and D, and the initiator sent A and B; D is appended to
            /// recordsForSending. The cost is our count times theirs, since every pair of gamertags
            /// is compared.
            /// </summary>
            public void ExpandRecordsForSending(int leaderboardID, LeaderboardSyncRecord[] syncRecords, 
                ref List<LeaderboardRecord> recordsForSending)
            {
                for (int i = 0; i < _records[leaderboardID].Length; ++i)
                {
                    bool found = false;
                    for (int j = 0; j < syncRecords.Length; ++j)
                    {
                        if (syncRecords[j].GamerTag == _records[leaderboardID][i].GamerTag)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        recordsForSending.Add(_records[leaderboardID][i]);
                    }
                }
            }

            /// <summary>
            /// throws if the gamer has no record on the leaderboard
            /// </summary>
            public LeaderboardRecord GetRecord(int leaderboardID, string gamerTag)
            {
                // Returns the first record matching the gamertag by linear search; the board id
                // must exist in the dictionary.
                LeaderboardRecord[] stuff = _records[leaderboardID];
                for (int i = 0; i < stuff.Length; ++i)
                {
                    if (stuff[i].GamerTag == gamerTag)
                    {
                        return stuff[i];
                    }
                }
                // Reached when no record has the gamertag, which makes the whole DataNeeded reply
                // fail before anything is posted.
                throw new InvalidOperationException("No string for synchronization");
            }
            
        }

        /// <summary>
        /// Request means the remote copy is newer or missing here, Sending means ours is newer, and
        /// Pass means the timestamps are equal and nothing moves.
        /// </summary>
        enum TimeReviseAction
        {
            Request, Sending, Pass
        }

        private class TimeComparer
        {
            /// <summary>
            /// Example: ours at 12:00 and theirs at 11:00 gives Sending; theirs at 13:00 gives
            /// Request; equal times give Pass. Values are compared as given, without converting
            /// their Kind.
            /// </summary>
            public static TimeReviseAction AnalyzeTime(DateTime ourRecordTime, DateTime theirRecordTime)
            {
                if (DateTime.Compare(theirRecordTime, ourRecordTime) < 0)
                {
                    return TimeReviseAction.Sending;
                }
                else if (DateTime.Compare(theirRecordTime, ourRecordTime) > 0)
                {
                    return TimeReviseAction.Request;
                }
                else return TimeReviseAction.Pass;
            }
        }
        #endregion LeaderboardData decl

        #region pending requests decl
        /// <summary>
        /// Equals compares only board id and player index, ignoring Sender and Processed.
        /// </summary>
        private class LeaderboardPendingLocalRequest
        {
            public PlayerIndex PlayerIndex { get; set; }

            public int LeaderboardID { get; set; }

            public object Sender { get; set; }

            public bool Processed { get; set; }

            public override bool Equals(object obj)
            {
                LeaderboardPendingLocalRequest item = obj as LeaderboardPendingLocalRequest;
                if (null == item)
                {
                    return false;
                }
                return (item.LeaderboardID == this.LeaderboardID && item.PlayerIndex == this.PlayerIndex);
            }
        }

        /// <summary>
        /// Static predicate for List.RemoveAll that selects the entries
        /// ProcessPendingLocalDataRequests has marked processed.
        /// </summary>
        private class RequestProcessedCondition
        {
            public static bool ProcessedPredicate(LeaderboardPendingLocalRequest item)
            {
                return item.Processed;
            }
        }

        /// <summary>
        /// Captures a player index so its method can serve as a RemoveAll predicate that selects
        /// that index's pending read requests.
        /// </summary>
        private class RequestPlayerLeftCondition
        {
            PlayerIndex _index;

            public RequestPlayerLeftCondition(PlayerIndex index)
            {
                _index = index;
            }

            public bool PlayerPredicate(LeaderboardPendingLocalRequest item)
            {
                return _index == item.PlayerIndex;
            }
        }

        /// <summary>
        /// Identifies a deferred Initiate by the two player IDs; Equals compares only the IDs and
        /// ignores Processed.
        /// </summary>
        private class LeaderboardPendingSyncRequest
        {
            public int LocalPlayerID { get; set; }

            public int NetworkPlayerID { get; set; }

            public bool Processed { get; set; }

            public override bool Equals(object obj)
            {
                LeaderboardPendingSyncRequest item = obj as LeaderboardPendingSyncRequest;
                if (null == item)
                {
                    return false;
                }
                return (item.LocalPlayerID == this.LocalPlayerID && item.NetworkPlayerID == this.NetworkPlayerID);
            }
        }

        /// <summary>
        /// Static predicate for List.RemoveAll that selects the entries ProcessPendingSyncRequests
        /// has marked processed.
        /// </summary>
        private class SyncRequestProcessedCondition
        {
            public static bool ProcessedPredicate(LeaderboardPendingSyncRequest item)
            {
                return item.Processed;
            }
        }

        private class SyncRequestPlayerLeftCondition
        {
            PlayerIndex _index;

            public SyncRequestPlayerLeftCondition(PlayerIndex index)
            {
                _index = index;
            }

            /// <summary>
            /// Looks up the local player again through the container and matches on its signed-in
            /// player index; entries whose player is not live or not local return false and are
            /// kept.
            /// </summary>
            public bool PlayerPredicate(LeaderboardPendingSyncRequest item)
            {
                IPlayerContainer plCont = GameServices<IPlayerContainer>.GetService();
                IPlayer localPlayer = plCont.GetPlayerByIndex(
                            plCont.GetPlayerIndexByID(item.LocalPlayerID));

                ILivePlayer livePlayer = localPlayer as ILivePlayer;
                if (null != livePlayer)
                {
                    LocalNetworkGamer gamer = livePlayer.LiveGamer as LocalNetworkGamer;
                
                    if (null != gamer)
                    {
                        PlayerIndex localPlayerIndex = gamer.SignedInGamer.PlayerIndex;
                        return _index == localPlayerIndex;
                    }
                }

                return false;
            }
        }
        #endregion pending requests decl
    }
}
