/*
 * Game component that runs one network session at a time and reports everything about it through
 * the event service. CreateSession, SearchSession and JoinSession each start an asynchronous Begin
 * call whose result is kept in _liveResult. The callback ends the call, stores the session or
 * search results, posts the outcome and then clears _liveResult, so only one such operation can be
 * pending. After a successful create or join, session events are forwarded as further events, and
 * Update pumps the session each frame. Accepted invites pass through a chain of events keyed by a
 * context ID that ends in JoinInvited and its callback.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Players;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
namespace Fensavex.Framework.Networking
{
    public class MatchMakingComponent : GameComponent, IMatchMaking
    {
        /// <summary>
        /// Obtained in Initialize; every result and session event is posted through it, so
        /// Initialize must run before any operation completes.
        /// </summary>
        private IEventService _eventServices;
        /// <summary>
        /// The one session this component owns: the create and join callbacks set it, and
        /// LeaveSession disposes and clears it; it is null when no session is active.
        /// </summary>
        private NetworkSession _currentNetworkSession;
        /// <summary>
        /// Non-null while a create, search or join is pending; CreateSession, SearchSession and
        /// JoinSession throw InvalidOperationException while it is set, and each callback clears it
        /// as its last use.
        /// </summary>
        private IAsyncResult _liveResult;
        /// <summary>
        /// Held while a Begin call's result is stored in _liveResult and while a callback reads
        /// it, since an operation may complete on its worker thread before its Begin call returns.
        /// </summary>
        private object _liveResultLock = new object();
        /// <summary>
        /// CreateSession keeps these until CreateCallBack applies them to the new session, because
        /// BeginCreate is not given them.
        /// </summary>
        private bool _allowHostMigration;
        private bool _allowJoinInProgress;
        /// <summary>
        /// Rules object from CreateSession, Rules or HostData; HostData returns it and a helper's
        /// FillSessionProperties receives it.
        /// </summary>
        private object _dataRules;
        /// <summary>
        /// Result of the last search, owned here: ClearSearchResult or any finished join disposes
        /// it.
        /// </summary>
        private AvailableNetworkSessionCollection _availableNetworkSessions;
        private LobbyHandler _lobbyHandler;
        /// <summary>
        /// The invite being processed, or null; replacing or clearing it makes replies and
        /// callbacks that carry an older context ID be ignored.
        /// </summary>
        private InviteContext _inviteContext;

        public MatchMakingComponent(Game game) : base(game)
        {
            _eventServices = null;
            _currentNetworkSession = null;
            _liveResult = null;
            _allowHostMigration = false;
            _allowJoinInProgress = false;
            _dataRules = null;

            _availableNetworkSessions = null;
            _lobbyHandler = new LobbyHandler();

            _inviteContext = null;
        }

        #region GameComponent Members

        /// <summary>
        /// The event service is resolved before anything subscribes. The three subscriptions drive
        /// the lobby start and the invite chain, and the static InviteAccepted event is what starts
        /// that chain.
        /// </summary>
        public override void Initialize()
        {
            _eventServices = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

            _lobbyHandler.Initialize();

            _eventServices.Subscribe(NetworkEvent.NetworkLobbyGameStarted, this, new EventDelegate(OnNetworkLobbyGameStarted));
            _eventServices.Subscribe(MatchMakingEvent.InviteValidateResult, this, new EventDelegate(OnInviteValidateResultReady));
            _eventServices.Subscribe(MatchMakingEvent.InviteAcceptedResult, this, new EventDelegate(OnInviteAcceptedResultReady));

            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(OnInviteAccepted);

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Disposed sessions are skipped. An exception from Update posts NetworkSessionSpoiled
            // but keeps the session, so the event repeats on every frame whose Update throws until
            // LeaveSession runs.
            if ((_currentNetworkSession != null) && (!_currentNetworkSession.IsDisposed))
            {
                try
                {
                    _currentNetworkSession.Update();
                }
                catch (Exception)
                {
                    _eventServices.PostEvent(MatchMakingEvent.NetworkSessionSpoiled, this, null);
                }
            }

            base.Update(gameTime);
        }
        #endregion

        #region IMatchMaking Members

        public void CreateSession(NetworkSessionType sessionType, List<SignedInGamer> localGamers, int maxPlayers, int privateSlots, bool allowHostMigration, bool allowJoinInProgress, object dataRules, IMatchMakingHelper helper)
        {
            // The pending check runs before any field changes, so a rejected call leaves the
            // stored settings untouched.
            if (_liveResult != null) { throw new InvalidOperationException(); }

            NetworkSessionProperties properties = null;
            // Without a helper, properties stays null and the session is created with no
            // properties.
            if (helper != null)
            {
                properties = helper.FillSessionProperties(dataRules);
            }

            // Stored for CreateCallBack; they overwrite the values from any earlier CreateSession.
            _allowHostMigration = allowHostMigration;
            _allowJoinInProgress = allowJoinInProgress;
            _dataRules = dataRules;
            
            lock (_liveResultLock)
            {
                _liveResult = NetworkSession.BeginCreate(sessionType, localGamers, maxPlayers, privateSlots, properties, new AsyncCallback(CreateCallBack), null);
            }
        }

        private void CreateCallBack(IAsyncResult result)
        {
            NetworkSessionCreateResultArgs.CreateResults creationResult = NetworkSessionCreateResultArgs.CreateResults.CreateResultOK;
            
            lock (_liveResultLock)
            {
                // If no result is stored, EndCreate is never called and an error is reported.
                if (_liveResult != null && _liveResult.IsCompleted)
                {
                    // Cleared first so that, if EndCreate throws, no session reference remains
                    // from before.
                    _currentNetworkSession = null;

                    try
                    {
                        _currentNetworkSession = NetworkSession.EndCreate(result);
                    }
                    catch
                    {
                        creationResult = NetworkSessionCreateResultArgs.CreateResults.CreateResultError;
                    }

                    if (_currentNetworkSession != null)
                    {
                        _currentNetworkSession.AllowHostMigration = _allowHostMigration;
                        _currentNetworkSession.AllowJoinInProgress = _allowJoinInProgress;
                    }
                }
                else
                {
                    creationResult = NetworkSessionCreateResultArgs.CreateResults.CreateResultError;
                }
            }

            NetworkSessionCreateResultArgs createResult = new NetworkSessionCreateResultArgs(creationResult);
            _eventServices.PostEvent(MatchMakingEvent.NetworkSessionCreated, this, createResult);
            
            // Session events are hooked only on success, and only after the created event has been
            // posted.
            if (creationResult == NetworkSessionCreateResultArgs.CreateResults.CreateResultOK)
            {
                SubscribeToSessionEvent();
            }

            // Cleared last and outside the lock; until this line another Create, Search or Join
            // call throws.
            _liveResult = null;
        }

        public void LeaveSession()
        {
            LeaveSession(false);
        }

        /// <summary>
        /// endGame only matters when this machine is host, and an EndGame failure is ignored so the
        /// session is still disposed. With no session, nothing is posted.
        /// </summary>
        public void LeaveSession(bool endGame)
        {
            if (_currentNetworkSession != null)
            {
                if (endGame && _currentNetworkSession.IsHost)
                {
                    try
                    {
                        _currentNetworkSession.EndGame();
                    }
                    catch (Exception) {}
                }
                _currentNetworkSession.Dispose();
                _currentNetworkSession = null;

                _eventServices.PostEvent(MatchMakingEvent.NetworkSessionEnd, this, null);
            }
        }

        public void SearchSession(NetworkSessionType sessionType, List<SignedInGamer> localPlayer, object dataRules, IMatchMakingHelper helper)
        {
            if (_liveResult != null) { throw new InvalidOperationException(); }

            // Previous results are disposed before the new search starts, so AvailableSessions is
            // null while the search runs.
            ClearSearchResult();

            NetworkSessionProperties properties = null;
            if (helper != null)
            {
                properties = helper.FillSessionProperties(dataRules);
            }

            lock (_liveResultLock)
            {
                _liveResult = NetworkSession.BeginFind(sessionType, localPlayer, properties, new AsyncCallback(SearchCallBack), null);
            }
        }

        private void SearchCallBack(IAsyncResult result)
        {
            NetworkSessionSearchResultArgs.SearchResults searchResult = NetworkSessionSearchResultArgs.SearchResults.SearchResultOK;
            AvailableNetworkSessionCollection sessions = null;
            lock (_liveResultLock)
            {
                if (_liveResult != null && _liveResult.IsCompleted)
                {
                    try
                    {
                        sessions = NetworkSession.EndFind(result);
                    }
                    catch
                    {
                        searchResult = NetworkSessionSearchResultArgs.SearchResults.SearchResultError;
                    }
                }
                else
                {
                    searchResult = NetworkSessionSearchResultArgs.SearchResults.SearchResultError;
                }
            }

            // The stored collection is the same instance sent in the event args. It is null when
            // the search failed, and a later ClearSearchResult or join disposes it for every
            // holder.
            _availableNetworkSessions = sessions;
            NetworkSessionSearchResultArgs args = new NetworkSessionSearchResultArgs(searchResult, sessions);
            _eventServices.PostEvent(MatchMakingEvent.NetworkSessionSearch, this, args);

            _liveResult = null;
        }

        public void JoinSession(AvailableNetworkSession networkSession)
        {
            if (_liveResult != null) { throw new InvalidOperationException(); }

            lock (_liveResultLock)
            {
                _liveResult = NetworkSession.BeginJoin(networkSession, new AsyncCallback(JoinSessionCallBack), null);
            }
        }

        private void JoinSessionCallBack(IAsyncResult result)
        {
            NetworkSessionJoinResultArgs.JoinResults joinResult = NetworkSessionJoinResultArgs.JoinResults.JoinResultOK;

            lock (_liveResultLock)
            {
                if (_liveResult != null && _liveResult.IsCompleted)
                {
                    try
                    {
                        // A failed EndJoin leaves no current session.
                        _currentNetworkSession = NetworkSession.EndJoin(result);
                    }
                    catch
                    {
                        _currentNetworkSession = null;
                        joinResult = NetworkSessionJoinResultArgs.JoinResults.JoinResultError;
                    }
                }
                else
                {
                    joinResult = NetworkSessionJoinResultArgs.JoinResults.JoinResultError;
                }
            }

            NetworkSessionJoinResultArgs args = new NetworkSessionJoinResultArgs(joinResult);
            _eventServices.PostEvent(MatchMakingEvent.NetworkSessionJoin, this, args);

            if (joinResult == NetworkSessionJoinResultArgs.JoinResults.JoinResultOK)
            {
                SubscribeToSessionEvent();
            }

            _liveResult = null;
            // The search results are disposed whatever the join outcome, so joining again needs a
            // new search.
            if (_availableNetworkSessions != null) { _availableNetworkSessions.Dispose(); }
            _availableNetworkSessions = null;
        }

        /// <summary>
        /// Aborts nothing: it blocks the caller until the pending operation completes, using the
        /// wait handle or else spinning on IsCompleted, and then leaves any current session. With
        /// nothing pending it returns at once and leaves no session.
        /// </summary>
        public void CancelPendingOperation()
        {
            if (_liveResult != null)
            {
                if (_liveResult.AsyncWaitHandle != null)
                {
                    _liveResult.AsyncWaitHandle.WaitOne();
                }
                else
                {
                    while (!_liveResult.IsCompleted) {}
                }

                if (_currentNetworkSession != null)
                {
                    LeaveSession();
                }
            }
        }

        public void JoinInvited(uint contextID, IEnumerable<SignedInGamer> localGamers)
        {
            // Only the current invite's context ID is acted on; any other ID is ignored without
            // notice.
            if (_inviteContext != null)
            {
                if (_inviteContext.ContextID == contextID)
                {
                    IPlayerContainer players = GameServices<IPlayerContainer>.GetService();
                    // All players are removed, and any pending operation and current session are
                    // ended, before the invited session is joined.
                    players.RemoveAll();
                    CancelPendingOperation();

                    if (_currentNetworkSession != null)
                    {
                        LeaveSession();
                    }
                    lock (_liveResultLock)
                    {
                        // The context ID travels as AsyncState so the callback can tell whether
                        // this invite is still current.
                        _liveResult = NetworkSession.BeginJoinInvited(localGamers, new AsyncCallback(JoinInvitedCallBack), contextID);
                    }
                }
            }
        }

        private void JoinInvitedCallBack(IAsyncResult result)
        {
            uint contextID = (uint)result.AsyncState;

            // Unlike the other callbacks, this one checks the invite ID, not _liveResult.
            lock (_liveResultLock)
            {
                if (_inviteContext != null && _inviteContext.ContextID == contextID)
                {
                    try
                    {
                        _currentNetworkSession = NetworkSession.EndJoinInvited(result);
                    }
                    catch
                    {
                        _currentNetworkSession = null;
                    }
                }
                else
                {
                    // The invite was replaced or dropped meanwhile: the session joined for it is
                    // left.
                    try
                    {
                        NetworkSession.EndJoinInvited(result).Dispose();
                    }
                    catch {}
                }
            }

            // The outcome depends on whether a session is current after the lock, not on which
            // branch ran; a stale invite leaves the field as it was.
            NetworkSessionJoinResultArgs.JoinResults joinResult = _currentNetworkSession != null 
                ? NetworkSessionJoinResultArgs.JoinResults.JoinResultOK : NetworkSessionJoinResultArgs.JoinResults.JoinResultError;
            NetworkSessionJoinResultArgs args = new NetworkSessionJoinResultArgs(joinResult);
            _eventServices.PostEvent(MatchMakingEvent.NetworkSessionJoin, this, args);

            if (_currentNetworkSession != null)
            {
                SubscribeToSessionEvent();
            }

            _liveResult = null;
            if (_availableNetworkSessions != null) { _availableNetworkSessions.Dispose(); }
            _availableNetworkSessions = null;

            // The invite flow ends here whatever the outcome; a later JoinInvited with the same ID
            // does nothing. A newer invite that replaced it is kept.
            if (_inviteContext != null && _inviteContext.ContextID == contextID)
            {
                _inviteContext = null;
            }
        }
        
        #endregion

        #region Helpers
        /// <summary>
        /// Forwards the session's gamer, game-state and host events as MatchMakingEvent posts. It
        /// dereferences _currentNetworkSession, so it is only called after a successful create or
        /// join.
        /// </summary>
        private void SubscribeToSessionEvent()
        {
            _currentNetworkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(OnPlayerJoinedToSession);
            _currentNetworkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(OnPlayerLeftSession);
            _currentNetworkSession.GameStarted += new EventHandler<GameStartedEventArgs>(OnGameSessionGame);
            _currentNetworkSession.GameEnded += new EventHandler<GameEndedEventArgs>(OnGameSessionLobby);
            _currentNetworkSession.HostChanged += new EventHandler<HostChangedEventArgs>(OnHostChanged);
        }
        #endregion

        #region Events
        /// <summary>
        /// A session game ending is reported as the lobby status.
        /// </summary>
        private void OnGameSessionLobby(object sender, GameEndedEventArgs args)
        {
            NetworkSessionStatusChangedArgs statusArgs = new NetworkSessionStatusChangedArgs(NetworkSessionStatusChangedArgs.SessionStatus.SessionStatusLobby);
            _eventServices.PostEvent(MatchMakingEvent.NetworkSessionStatusChanged, this, statusArgs);
        }

        /// <summary>
        /// A session game starting is reported as the game status.
        /// </summary>
        private void OnGameSessionGame(object sender, GameStartedEventArgs args)
        {
            NetworkSessionStatusChangedArgs statusArgs = new NetworkSessionStatusChangedArgs(NetworkSessionStatusChangedArgs.SessionStatus.SessionStatusGame);
            _eventServices.PostEvent(MatchMakingEvent.NetworkSessionStatusChanged, this, statusArgs);
        }

        private void OnPlayerLeftSession(object sender, GamerLeftEventArgs args)
        {
            NetworkPlayerStatusChangedEventArgs statusArgs = new NetworkPlayerStatusChangedEventArgs(args.Gamer);
            _eventServices.PostEvent(MatchMakingEvent.NetworkGamerLeft, this, statusArgs);
        }

        private void OnPlayerJoinedToSession(object sender, GamerJoinedEventArgs args)
        {
            NetworkPlayerStatusChangedEventArgs statusArgs = new NetworkPlayerStatusChangedEventArgs(args.Gamer);
            _eventServices.PostEvent(MatchMakingEvent.NetworkGamerJoined, this, statusArgs);
        }

        private void OnHostChanged(object sender, HostChangedEventArgs args)
        {
            NetworkSessionHostMigratedEventArgs statusArgs = new NetworkSessionHostMigratedEventArgs(args.NewHost);
            _eventServices.PostEvent(MatchMakingEvent.NetworkSessionHostMigrated, this, statusArgs);
        }

        private void OnInviteAccepted(object sender, InviteAcceptedEventArgs args)
        {
            // Each accepted invite gets a fresh context ID and replaces any invite in progress, so
            // replies that still carry the old ID are ignored. The first step posts
            // InviteValidate, which listeners answer with InviteValidateResult.
            _inviteContext = new InviteContext(InviteContext.GenerateContextID(), args);

            _eventServices.PostEvent(MatchMakingEvent.InviteValidate, this, new InviteValidateEventArgs(_inviteContext.ContextID, _inviteContext.Args));
        }

        private void OnNetworkLobbyGameStarted(EventID eventID, object sender, EventComponentArgs args)
        {
            // Only the host starts the game; on other machines this event changes nothing.
            if (_currentNetworkSession != null && _currentNetworkSession.IsHost)
            {
                _currentNetworkSession.StartGame();
            }
        }

        /// <summary>
        /// Second step of the invite chain: a true result for the current ID posts InviteAccepted,
        /// and a false one drops the invite. Replies for other IDs change nothing, and args of
        /// another type make the cast throw.
        /// </summary>
        private void OnInviteValidateResultReady(EventID eventID, object sender, EventComponentArgs args)
        {
            InviteValidateResultEventArgs ivArgs = (InviteValidateResultEventArgs)args;

            if (_inviteContext != null && ivArgs.ContextID == _inviteContext.ContextID)
            {
                if (ivArgs.Result)
                {
                    _eventServices.PostEvent(MatchMakingEvent.InviteAccepted, this, new InviteAcceptedArgs(_inviteContext.ContextID));
                }
                else
                {
                    _inviteContext = null;
                }
            }
        }

        /// <summary>
        /// Third step: a true result for the current ID posts JoinInvite with that ID, and a false
        /// one drops the invite.
        /// </summary>
        private void OnInviteAcceptedResultReady(EventID eventID, object sender, EventComponentArgs args)
        {            
            InviteAcceptedResultEventArgs iaArgs = (InviteAcceptedResultEventArgs)args;

            if (_inviteContext != null && iaArgs.ContextID == _inviteContext.ContextID)
            {
                if (iaArgs.Result)
                {
                    _eventServices.PostEvent(MatchMakingEvent.JoinInvite, this, new JoinInviteEventArgs(_inviteContext.ContextID));
                }
                else
                {
                    _inviteContext = null;
                }
            }
        }
        #endregion

        #region IMatchMaking Properties
        public NetworkGamer Host
        {
            get 
            {
                // Null when no session is active.
                if (_currentNetworkSession != null) { return _currentNetworkSession.Host; }
                return null;
            }
        }

        /// <summary>
        /// Setting Rules only replaces the stored object; the live session's properties change only
        /// through the HostData setter.
        /// </summary>
        public object Rules
        {
            get
            {
                return _dataRules;
            }
            set
            {
                _dataRules = value;
            }
        }

        /// <summary>
        /// Unlike Host, AllGamers and LocalGamers need a current session and throw
        /// NullReferenceException without one.
        /// </summary>
        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return _currentNetworkSession.AllGamers; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return _currentNetworkSession.LocalGamers; }
        }

        /// <summary>
        /// Compares each local gamer's byte Id with playerID, so values outside 0 to 255 never
        /// match; with no session the answer is false.
        /// </summary>
        public bool IsPlayerLocal(int playerID)
        {
            if (_currentNetworkSession == null) { return false; }
            GamerCollection<LocalNetworkGamer> localGamers = _currentNetworkSession.LocalGamers;
            for (int i = 0; i < localGamers.Count; i++) 
            { 
                if (localGamers[i].Id == playerID) 
                { return true; }
            }
            return false;
        }

        public void ClearSearchResult()
        {
            if (_availableNetworkSessions != null)
            {
                // Dispose exceptions are swallowed so the field is always cleared.
                try
                {
                    _availableNetworkSessions.Dispose();
                }
                catch {}

                _availableNetworkSessions = null;
            }            
        }

        /// <summary>
        /// CurrentNetworkSession and CurrentSession return the same field.
        /// </summary>
        public NetworkSession CurrentNetworkSession
        {
            get { return _currentNetworkSession; }
        }

        public AvailableNetworkSessionCollection AvailableSessions
        {
            get { return _availableNetworkSessions; }
        }

        public bool IsSessionActive
        {
            get { return _currentNetworkSession!= null; }
        }

        public HostSessionData HostData
        {
            get 
            {
                // A snapshot of the session's limits and flags plus the stored rules; its helper
                // is null, and the result itself is null with no session.
                HostSessionData data = null;

                if (_currentNetworkSession != null)
                {
                    data = new HostSessionData(
                        _currentNetworkSession.MaxGamers,
                        _currentNetworkSession.PrivateGamerSlots,
                        _currentNetworkSession.AllowHostMigration,
                        _currentNetworkSession.AllowJoinInProgress,
                        _dataRules, null);
                }
                return data;
            }
            set
            {
                // Ignored unless a session exists, the value is non-null and this machine is host;
                // only limits and flags that differ are written back.
                if (_currentNetworkSession != null)
                {
                    if (value != null)
                    {
                        if (_currentNetworkSession.IsHost)
                        {
                            if (_currentNetworkSession.MaxGamers != value.MaxPlayers) { _currentNetworkSession.MaxGamers = value.MaxPlayers; }
                            if (_currentNetworkSession.PrivateGamerSlots != value.PrivateSlots) { _currentNetworkSession.PrivateGamerSlots = value.PrivateSlots; }
                            if (_currentNetworkSession.AllowHostMigration != value.AllowHostMigration) { _currentNetworkSession.AllowHostMigration = value.AllowHostMigration; }
                            if (_currentNetworkSession.AllowJoinInProgress != value.AllowJoinInProgress) { _currentNetworkSession.AllowJoinInProgress = value.AllowJoinInProgress; }

                            // Rules are stored even without a helper, but session properties are
                            // rewritten only when a helper is given.
                            _dataRules = value.Rules;
                            if(value.Helper != null)
                            {
                                NetworkSessionProperties properties = value.Helper.FillSessionProperties(_dataRules);

                                // Every existing slot is cleared before the helper's values are
                                // copied by index, so nothing from the previous rules survives,
                                // and a slot the helper leaves null ends null.
                                for (int i = 0; i < _currentNetworkSession.SessionProperties.Count; i++)
                                {
                                    _currentNetworkSession.SessionProperties[i] = null;
                                }
                                for (int i = 0; i < properties.Count; i++)
                                {
                                    _currentNetworkSession.SessionProperties[i] = properties[i];
                                }
                            }
                        }
                    }
                }
            }
        }

        public InviteContext Invite
        {
            get { return _inviteContext; }
        }

        public NetworkSession CurrentSession
        {
            get { return _currentNetworkSession; }
        }

        #endregion
    }
}
