using System;
using System.Collections.Generic;

using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Players;

using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Networking.Synchronization
{
    /// <summary>
    /// Implementation of Synchronization alogortihm on Host side.
    /// Host reads ready-to-net data from helper and sends that data
    /// to all peers. Then Host waits for all peers to acknowledge that
    /// they have learned the pattern and is ready to go with that pattern.
    /// </summary>
    public class HostSyncAlgorithm : ISyncAlgorithm, IDisposable
    {
        /// <summary>
        /// Encapsulates sync context data about A peer session
        /// </summary>
        private class PeerContext
        {
            /// <summary>
            /// Lifecycle is None, then WaitingForReview on each request, then either Ready or
            /// FullDataSent after review; FullDataSent becomes Ready only when a data response
            /// echoes the same ContextID.
            /// </summary>
            public PeerStatus Status;
            /// <summary>
            /// The context ID of the peer's latest request; responses carrying any other ID are
            /// ignored, so stale answers from an earlier round cannot mark the peer ready.
            /// </summary>
            public uint ContextID;
            public IPlayer Player;
            public object SyncPattern;
            /// <summary>
            /// The peer's view of the in-game live players; data is sent only when this matches the
            /// host's list element by element.
            /// </summary>
            public int[] InGameLivePlayers;

            public PeerContext()
            {
                Status = PeerStatus.None;
                ContextID = 0;
                Player = null;
                SyncPattern = null;
                InGameLivePlayers = null;
            }
        }
        /// <summary>
        /// maintains Host status
        /// </summary>
        private enum HostStatus
        {
            Idle,
            Synching
        }

        /// <summary>
        /// Maintains status for every peer on its session
        /// </summary>
        private enum PeerStatus
        {
            None,
            WaitingForReview,
            FullDataSent,
            Ready
        }

        /// <summary>
        /// Only the initial list capacity; the list still grows if more peers send requests.
        /// </summary>
        const int MAX_PEERS_CAPACITY = 10;

        ISynchronizationHelper _syncHelper;
        IEventService _eventService;
        IMessagingService _messagingService;
        IPlayerContainer _playerContainer;
        IMatchMaking _matchMaking;
        List<PeerContext> _peers;
        HostStatus _status;
        ContextIDGenerator _idGen;
        uint _hostContextID;
        /// <summary>
        /// Set by the gamer-left event and consumed in UpdatePeers, where it forces a restart even
        /// when no peer context was removed.
        /// </summary>
        bool _gamersLeft;

        /// <summary>
        /// Creates instance of algorithm using given sync helper alias StrategyPattern
        /// </summary>
        /// <param name="syncHelper">Sync Helper to be used by algorithm</param>
        public HostSyncAlgorithm(ISynchronizationHelper syncHelper)
        {
            _syncHelper = syncHelper;
            _peers = new List<PeerContext>(MAX_PEERS_CAPACITY);
            _status = HostStatus.Idle;
            _idGen = new ContextIDGenerator();
            _hostContextID = 0;

            _eventService = GameServices<IEventService>.GetService();
            _messagingService = GameServices<IMessagingService>.GetService();
            _playerContainer = GameServices<IPlayerContainer>.GetService();
            _matchMaking = GameServices<IMatchMaking>.GetService();

            SubscribeToEvents();
            // Runs after the services are fetched, because it needs the match-making session to
            // find the host.
            NotifyAllNewHostReady();

            _gamersLeft = false;
        }

        /// <summary>
        /// Will return live host, or null if not found, or user
        /// is offline
        /// </summary>
        /// <returns></returns>
        IPlayer FindHost()
        {
            if (!_matchMaking.IsSessionActive)
            {
                return null;
            }
            // Returns null when the host id has no player in the container, so every caller must
            // handle a missing host.
            return _playerContainer.FindPlayerByID(_matchMaking.Host.Id); 
        }

        #region Subscription and un-subscription management

        /// <summary>
        /// Subscribe to events
        /// </summary>
        void SubscribeToEvents()
        {
            _eventService.Subscribe(SynchronizationEvents.NetworkSyncRequest, this, OnSyncRequested);
            _eventService.Subscribe(SynchronizationEvents.NetworkSyncDataResponse, this, OnDataResponse);
            _eventService.Subscribe(SynchronizationEvents.NetworkSyncSignoffRequest, this, OnSignoffRequest);
            _eventService.Subscribe(MatchMakingEvent.NetworkGamerLeft, this, OnNetworkGamerLeft);
        }

        /// <summary>
        /// Unsubscribe from ALL events
        /// </summary>
        void UnsubscribeFromEvents()
        {
            _eventService.UnsubscribeAll(this);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the SyncRequested event which peers send to Host when
        /// they initiate sync
        /// </summary>
        /// <param name="eventID">Always SyncRequested</param>
        /// <param name="sender">Event sender (Assumeing the sender is a Player)</param>
        /// <param name="args">Sync request argument, holds ContextID and SyncPattern</param>
        void OnSyncRequested(EventID eventID, object sender, Fensavex.Framework.Event.EventComponentArgs args)
        {
            NetworkMessageEventArgs netEventArgs = (NetworkMessageEventArgs)args;
            SynchronizationRequestArgs syncArgs = (SynchronizationRequestArgs)netEventArgs.Args;
            // Matches on player ID only, so a repeated request from the same peer overwrites its
            // context instead of adding a second entry.
            int idx = FindPeerContextIndex(netEventArgs.From);
            PeerContext peerContext = null;

            /// Search for this players sync context based only on its ID
                     
            if (idx < 0)
            {
                /// New Peer
                peerContext = new PeerContext();
                peerContext.Player = netEventArgs.From;
                _peers.Add(peerContext);      
            }
            else
            {
                peerContext = _peers[idx];
            }

            /// either for new or existing peer wee update all encapsulated
            /// data and set its status to waiting for review.
            /// in the Upate method the peers context will be reviewed and potentially,
            /// a SendData message will be sent to it.
            peerContext.ContextID = syncArgs.ContextID;
            // Any new request resets the peer to WaitingForReview, even one that was already
            // Ready, so it is reviewed again on the next Update.
            peerContext.SyncPattern = syncArgs.SyncPattern;
            peerContext.Status = PeerStatus.WaitingForReview;
            peerContext.InGameLivePlayers = syncArgs.InGameLivePlayers;
        }

        /// <summary>
        /// Handles the DataResponse from peers which signaling that
        /// they are in sync
        /// </summary>
        /// <param name="eventID">Always NetworkSyncDataResponse</param>
        /// <param name="sender">Event sender (Assumed to be a Player)</param>
        /// <param name="args">DataResponse argument, holding Context ID</param>
        void OnDataResponse(EventID eventID, object sender, Fensavex.Framework.Event.EventComponentArgs args)
        {
            NetworkMessageEventArgs netEventArgs = (NetworkMessageEventArgs)args;
            SynchronizationDataResponseArgs syncArgs = (SynchronizationDataResponseArgs)netEventArgs.Args;
            // Matches on both player and ContextID, which means the ContextID check below always
            // holds when a match is found.
            int idx = FindPeerContextIndex(netEventArgs.From, syncArgs.ContextID);

            if (idx >= 0)
            {
                PeerContext peerContext = _peers[idx];
                if (syncArgs.ContextID == peerContext.ContextID)
                {
                    peerContext.Status = PeerStatus.Ready;
                }
            }
        }

        void OnSignoffRequest(EventID eventID, object sender, EventComponentArgs args)
        {
            /// Notify listeners that Host is ready to synchronize.
            /// This is irelevant for Host itself, however,
            /// in future version the sync algorithm might be replaced by another
            /// sync algorithm on the fly, and delivering this event could help to maintain
            /// integrity after algorithm swapping
            SyncAlgorithmHelper.AdvertiseSyncReady(_eventService, _hostContextID, this);
        }

        void OnNetworkGamerLeft(EventID eventID, object sender, EventComponentArgs args)
        {
            // Only a flag; the restart happens on the next Update while a sync is pending, never
            // inside the event handler.
            _gamersLeft = true;
        }

        #endregion

        /// <summary>
        /// Finds the index of the peer context matching both the player and the context ID
        /// </summary>
        /// <param name="peer">peer player</param>
        /// <param name="contextID">sync context ID</param>
        /// <returns>index of peer context, -1 if not found</returns>
        int FindPeerContextIndex(IPlayer peer, uint contextID)
        {
            for (int i = 0; i < _peers.Count; i++)
            {
                if (_peers[i].Player != null && _peers[i].Player.ID == peer.ID && _peers[i].ContextID == contextID)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds the index of the peer context matching the player
        /// </summary>
        /// <param name="peer">peer player</param>
        /// <returns>index of peer context, -1 if not found</returns>
        int FindPeerContextIndex(IPlayer peer)
        {
            for (int i = 0; i < _peers.Count; i++)
            {
                if (_peers[i].Player != null && _peers[i].Player.ID == peer.ID)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes peers that have left, restarting the sync if any did,
        /// otherwise reviews all peers that wait for review
        /// </summary>
        void UpdatePeers()
        {
            // Removal runs before review so no data is sent to a player who has left; if anyone
            // left, the whole round restarts with a new context ID instead of continuing.
            int removed = _peers.RemoveAll(RemoveLeftPlayersPredicate);
            if (removed > 0 || _gamersLeft)
            {
                BeginSynchronization();
                // Cleared after BeginSynchronization, which also clears it, so a leave event
                // raised during the restart is dropped.
                _gamersLeft = false;
                return;
            }

            for (int i = 0; i < _peers.Count; i++)
            {
                PeerContext peerContext = _peers[i];
                if (peerContext.Status == PeerStatus.WaitingForReview)
                {
                    ReviewPeer(peerContext);
                }
            }
        }

        /// <summary>
        /// Checks whether the number of ready peers equals the number of live in-game players
        /// </summary>
        /// <returns>true if all peers are ready</returns>
        bool AllPeersReady()
        {
            int readyCount = 0;
            // Compared for exact equality, so the round finishes only when the ready count equals
            // the live player count; extra or missing ready peers keep it pending.
            int playerCount = _syncHelper.GetLiveInGamePlayerCount();
            for (int i = 0; i < _peers.Count; i++)
            {
                if (_peers[i].Status == PeerStatus.Ready)
                {
                    readyCount++;
                }
            }
            return readyCount == playerCount;
        }

        /// <summary>
        /// Encapsulates operations of peers context reviewing, and potential
        /// data syncing operation
        /// </summary>
        /// <param name="peerContext">peer to review</param>
        void ReviewPeer(PeerContext peerContext)
        {
            // With no active session the peer stays WaitingForReview and is reviewed again on the
            // next Update.
            if (_matchMaking.IsSessionActive)
            {
                /// this ensures that host always pass correct information to the sync helper about 
                /// its own variables (the argument to IsPatternInSync might requist that)
                if ((_matchMaking.Host.Id == peerContext.Player.ID) ||
                    (_syncHelper.IsPatternInSync(peerContext.Player, peerContext.SyncPattern)))
                {
                    // The host's own request carries a null pattern, so it is marked ready by ID
                    // without asking the helper to compare it.
                    peerContext.Status = PeerStatus.Ready;
                }
                else
                {
                    int[] livePlayers = _syncHelper.GetInGameLivePlayers();
                    // When the player lists differ nothing is sent and the peer stays
                    // WaitingForReview, so it is retried every Update until the lists agree or a
                    // new request arrives.
                    if (!AreInGamePlayersDiffer(livePlayers, peerContext.InGameLivePlayers))
                    {
                        /// Send data to peer
                        object syncData = _syncHelper.GetSyncData(peerContext.Player);
                        SynchronizationDataRequestArgs args = new SynchronizationDataRequestArgs(peerContext.ContextID, syncData);
                        SendMessageToPeer(peerContext, SynchronizationEvents.NetworkSyncDataRequest, args);
                        // FullDataSent is not counted as ready; the peer must answer with a data
                        // response for this context ID.
                        peerContext.Status = PeerStatus.FullDataSent;
                    }
                }
            }
        }

        /// <summary>
        /// Tests whether the two arrays differ.
        /// The arrays are equal only if they have the same number of elements, and corresponding elements
        /// are equal.
        /// </summary>
        /// <param name="hostPlayers">First array</param>
        /// <param name="peerPlayers">Second array</param>
        /// <returns>true if they differ, false otherwise</returns>
        bool AreInGamePlayersDiffer(int[] hostPlayers, int[] peerPlayers)
        {
            // Both arrays must be non-null; a peer request with no player list throws here.
            if (hostPlayers.Length != peerPlayers.Length)
            {
                return true;
            }

            for (int i = 0; i < hostPlayers.Length; i++)
            {
                if (hostPlayers[i] != peerPlayers[i])
                {
                    return true;
                }
            }
            return false;
        }

        void SendMessageToPeer(PeerContext peer, EventID messageID, SynchronizationArgs args)
        {
            IPlayer host = FindHost();
            // Without a live host the message is dropped, but the caller still sets the peer to
            // FullDataSent.
            if (host != null)
            {
                _messagingService.PostMessage(host, peer.Player, messageID, args);
            }
        }

        /// <summary>
        /// Sends OnSyncComplete message to all peers in list
        /// that ready to synchronize
        /// </summary>
        void OnSyncComplete()
        {
            IPlayer host = FindHost();

            if (host != null)
            {
                // Each peer gets its own context ID back, so a peer can match the signoff to the
                // request it made.
                for (int i = 0; i < _peers.Count; i++)
                {
                    SynchronizationSignoffArgs signoffArgs = new SynchronizationSignoffArgs(_peers[i].ContextID);
                    _messagingService.PostMessage(host, _peers[i].Player, SynchronizationEvents.NetworkSyncSignoffRequest, signoffArgs);
                }
            }
            // Peers and status are reset even when no host was found and no signoff went out.
            _peers.Clear();
            _status = HostStatus.Idle;

            /// release sync pattern
            _syncHelper.ReleaseSyncPattern(host);
        }

        /// <summary>
        /// Deliveres a signal as a message to every peer that this host is ready
        /// to synchronize. Irelevant at the moment since we don't have state
        /// anywhere that requirs that. This might be helpful whenw e want to have
        /// capability to swtich syncronization algorithms on the fly.
        /// </summary>
        void NotifyAllNewHostReady()
        {
            IPlayerContainer container = GameServices<IPlayerContainer>.GetService();
            IPlayer host = FindHost();
            if (host != null)
            {
                // Only ILivePlayer entries get the message; the host is included if it is one.
                for (int i = 0; i < container.Count; i++)
                {
                    IPlayer player = container.GetPlayerByIndex(i);
                    if (player is ILivePlayer)
                    {
                        _messagingService.PostMessage(host, player, SynchronizationEvents.NetworkNewHostReady, null);
                    }
                }
            }
        }

        /// <summary>
        /// predicate used to mark players that have left the sync transaction
        /// </summary>
        /// <param name="peerContext">peer context</param>
        /// <returns>true of player is not present in net session anymore, false if still online</returns>
        bool RemoveLeftPlayersPredicate(PeerContext peerContext)
        {
            /// Normally there shouldn't be many players to check here...
            IPlayer player = _playerContainer.FindPlayerByID(peerContext.Player.ID);
            // A player the container can no longer find counts as having left.
            return (player == null);
        }

        #region ISyncAlgorithm implementation

        /// <summary>
        /// Executes periodical actions in synch algorithm
        /// * reviews what state of game transaction is 
        /// * reviews the state of all peers, and may send data to them
        /// * reviews the state of syncing if all peers are ready and then will begin
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Nothing happens while Idle; requests received then are stored but only reviewed
            // after BeginSynchronization.
            if (IsSyncPending())
            {
                UpdatePeers();

                if (AllPeersReady())
                {
                    OnSyncComplete();
                }
            }
        }

        /// <summary>
        /// Gets wether there is any synchonization operation in progress
        /// </summary>
        /// <returns>true if there is a synchronization operation in progress</returns>
        public bool IsSyncPending()
        {
            return _status != HostStatus.Idle;
        }

        /// <summary>
        /// Begins synchronization proccess.
        /// * outputs sync data pattern, and hold in _syncData asking to notify
        /// only after all peers have acknowledged the sent data,
        /// * sends to all peers a message containing the sync context ID and the sync data pattern based
        /// on simulation type - determnated
        /// </summary>
        public void BeginSynchronization()
        {
            /// if there is an active session, check the sate of peers
            /// else, if there is no net session, ignore operation and
            /// continue as idle state
            if (_matchMaking.IsSessionActive)
            {
                IPlayer host = FindHost();

                // Cleared before the new round so an earlier leave does not restart it again right
                // away.
                _gamersLeft = false;

                /// prepaer data and move into sync state
                _status = HostStatus.Synching;

                /// prepare sync data
                _syncHelper.PrepareSyncPattern(host);

                // A fresh ID each round lets late responses from the earlier round be told apart
                // and ignored.
                _hostContextID = _idGen.Generate();
                /// notify listeners that Host started sync operation
                SyncAlgorithmHelper.AdvertiseSyncStarted(_eventService, _hostContextID, this);

                // If the host cannot be found the state is still Synching, but with no host
                // request the host never becomes a ready peer.
                if (host != null)
                {
                    /// Host itself is ready (always, because as a matter of fact, he's the one who produce the data)
                    int[] livePlayers = _syncHelper.GetInGameLivePlayers();
                    // The host sends a request to itself, so it joins the peer list and counts
                    // toward the ready total the same way as other players.
                    _messagingService.PostMessage(host, host, SynchronizationEvents.NetworkSyncRequest,
                        new SynchronizationRequestArgs(_hostContextID, null, livePlayers));
                }
            }
            else
            {
                // Offline, listeners are told sync is ready at once, using the last context ID,
                // and the state stays Idle.
                SyncAlgorithmHelper.AdvertiseSyncReady(_eventService, _hostContextID, this);
            }
        }

        /// <summary>
        /// signals sync is over.
        /// * releases the sync pattern and notifies listeners that sync is ready
        /// * doesn't do nothing about peers cause they
        /// should realize it from host timeout
        /// </summary>
        public void BreakSynchronization()
        {
            IPlayer host = FindHost();

            /// release sync pattern
            _syncHelper.ReleaseSyncPattern(host);

            _peers.Clear();
            _status = HostStatus.Idle;
            // Peers get no message here; only local listeners are told.
            SyncAlgorithmHelper.AdvertiseSyncReady(_eventService, _hostContextID, this);
        }

        /// <summary>
        /// Irelevant at the moment
        /// </summary>
        /// <returns></returns>
        public bool IsProperAlgorithm()
        {
            return true;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs unsubscription and all clean up opertions
        /// </summary>
        public void Dispose()
        {
            UnsubscribeFromEvents();
        }

        #endregion
    }
}
