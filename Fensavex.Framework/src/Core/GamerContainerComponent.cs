/*
 * Tracks which gamers are signed in on each local player slot and which gamers are in the current
 * network session, and reports those changes as framework events. Sign-in and sign-out come from
 * the platform's static SignedInGamer events and fill or empty a fixed array of GamerData slots
 * indexed by PlayerIndex. Session joins and leaves come through the event service and fill a
 * dictionary keyed by gamertag. Both paths start asynchronous profile requests, and the callback
 * writes the profile into the same GamerData object that was passed as the request's state. Update
 * polls each filled slot for Live sign-in changes, and Initialize must run first because it
 * attaches the handlers and fetches the event service.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using Fensavex.Framework.Event;
using Fensavex.Framework.Sound;
using Fensavex.Framework.Networking;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Event keys posted by the container below. The fields are not assigned in this code; they
    /// only serve as identifiers passed to the event service.
    /// </summary>
    [EventID]
    public class GamerEvent
    {
        public static EventID GamerSignedIn;
        public static EventID GamerSignedOut;
        public static EventID GamerOnlineStatusChanged;
        public static EventID RemoteGamerJoined;
        public static EventID RemoteGamerLeft;
        public static EventID GamerProfileReady;
    }

    /// <summary>
    /// Carries the local gamer for GamerSignedIn and GamerSignedOut. UserSettingsComponent reads
    /// Gamer.PlayerIndex from it to choose a settings slot.
    /// </summary>
    public class SignInChangedEventArgs : EventComponentArgs
    {
        private SignedInGamer _gamer;

        public SignInChangedEventArgs(SignedInGamer gamer)
        {
            _gamer = gamer;
        }

        public SignedInGamer Gamer
        {
            get { return _gamer; }
        }
    }

    /// <summary>
    /// Posted with GamerOnlineStatusChanged only when the state differs from the one remembered at
    /// the last Update, so the new state is always the opposite of PreviousStatus.
    /// </summary>
    public class OnlineStatusChangedEventArgs : EventComponentArgs
    {
        private bool _prevStatus;
        private SignedInGamer _gamer;

        public OnlineStatusChangedEventArgs(SignedInGamer gamer, bool prevStatus)
        {
            _gamer = gamer;
            _prevStatus = prevStatus;
        }

        public SignedInGamer Gamer
        {
            get { return _gamer; }
        }

        public bool PreviousStatus
        {
            get { return _prevStatus; }
        }
    }

    /// <summary>
    /// Posted with GamerProfileReady. It carries only the gamer; the profile itself is then in the
    /// matching GamerData.
    /// </summary>
    public class ProfileChangedEventArgs : EventComponentArgs
    {
        private Gamer _gamer;

        public ProfileChangedEventArgs(Gamer gamer)
        {
            _gamer = gamer;
        }

        public Gamer Gamer
        {
            get { return _gamer; }
        }
    }

    /// <summary>
    /// Posted with RemoteGamerJoined and RemoteGamerLeft for every session member, local members
    /// included.
    /// </summary>
    public class RemotePlayerStatusChangedEventArgs : EventComponentArgs
    {
        private NetworkGamer _gamer;

        public RemotePlayerStatusChangedEventArgs(NetworkGamer gamer)
        {
            _gamer = gamer;
        }

        public NetworkGamer Gamer
        {
            get { return _gamer; }
        }
    }

    /// <summary>
    /// Holds one gamer with its profile and last known Live state. An instance with no gamer stands
    /// for a free local slot.
    /// </summary>
    public class GamerData
    {
        #region Accessors.
        public Gamer Gamer
        {
            get { return _gamer; }
            // Clearing the gamer also drops the profile. A slot emptied on sign-out and then
            // refilled therefore never shows the previous player's profile as ready.
            set { 
                _gamer = value;
                if(null == _gamer)
                {
                    _profileReady = false;
                    _profile = null;
                }
            }
        }

        public bool IsProfileReady
        {
            get { return _profileReady; }
        }

        public GamerProfile Profile
        {
            get { return _profile; }
            // Ignored while there is no gamer, so a profile that arrives after the slot was
            // emptied is not stored. Assigning null marks the profile as not ready.
            set
            {
                if(null != _gamer)
                {
                    _profile = value;
                    _profileReady = (null != _profile);
                }
            }
        }

        public bool IsEmpty
        {
            get { return (null == _gamer); }
        }

        public bool IsOnline
        {
            get { return _online; }
            set { _online = value; }
        }
        #endregion

        public GamerData()
        {
            _gamer = null;
            _profileReady = false;
            _profile = null;
            _online = false;
        }

        /// <summary>
        /// Used for session members, which start marked online. The default constructor, used for
        /// local slots, starts them offline.
        /// </summary>
        public GamerData(Gamer gamer)
        {
            _gamer = gamer;
            _profileReady = false;
            _profile = null;
            _online = true;
        }

        #region Member data.
        private Gamer           _gamer;
        private bool            _profileReady;
        private GamerProfile    _profile;
        private bool            _online;
        #endregion
    }

    public class GamerContainerComponent : GameComponent, IGamerContainer
    {
        /// <summary>
        /// One GamerData is allocated per possible local player up front, so slots are reused on
        /// sign-in and indexing by PlayerIndex never finds null.
        /// </summary>
        public GamerContainerComponent(Game game)
            : base(game)
        {
            _localGamers = new GamerData[UsefulConstants.MaxPlayerCount];
            for (int i = 0; i < UsefulConstants.MaxPlayerCount; ++i)
            {
                _localGamers[i] = new GamerData();
            }

            _remoteGamers = new Dictionary<string, GamerData>();

            _eventService = null;
        }

        /// <summary>
        /// The event service must already be registered as a game service before this runs, because
        /// the matchmaking subscriptions and every later post go through it.
        /// </summary>
        public override void Initialize()
        {
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(OnPlayerSignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(OnPlayerSignedOut);

            _eventService = (IEventService)
                GameServiceHelper.GetService(typeof(IEventService));
            _eventService.Subscribe(MatchMakingEvent.NetworkGamerJoined, this, OnNetworkPlayerJoined);
            _eventService.Subscribe(MatchMakingEvent.NetworkGamerLeft, this, OnNetworkPlayerLeft);

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            UpdateOnlineState();
            base.Update(gameTime);
        }

        #region IGamerContainer Members

        /// <summary>
        /// Looks the gamer up by gamertag, so any Gamer with the same tag as a signed-in local
        /// player matches, including a NetworkGamer from a session.
        /// </summary>
        public bool IsSignedInGamer(Gamer gamer)
        {
            GamerData result = GetSignedInGamer(gamer.Gamertag);
            return (null != result) && (!result.IsEmpty);
        }

        public bool IsSignedInGamer(string gamertag)
        {
            GamerData result = GetSignedInGamer(gamertag);
            return (null != result) && (!result.IsEmpty);
        }

        /// <summary>
        /// GetSignedInGamer returns the slot even when it is empty, so the IsEmpty check decides
        /// the answer. An index outside the array gives null and therefore false.
        /// </summary>
        public bool IsSignedInGamer(PlayerIndex playerIndex)
        {
            GamerData result = GetSignedInGamer(playerIndex);
            return (null != result) && (!result.IsEmpty);
        }

        /// <summary>
        /// A plain SignedInGamer that is not in a session is neither local nor remote by these two
        /// tests, because it is not a NetworkGamer.
        /// </summary>
        public bool IsLocalGamer(Gamer gamer)
        {
            return gamer is LocalNetworkGamer;
        }

        public bool IsRemoteGamer(Gamer gamer)
        {
            return (gamer is NetworkGamer) && !(gamer is LocalNetworkGamer);
        }

        /// <summary>
        /// Linear scan of the local slots. String == compares ordinally, so the gamertag must match
        /// exactly, case included. Returns the first filled slot with that tag, or null.
        /// </summary>
        public GamerData GetSignedInGamer(string gamertag)
        {
            for (int i = 0; i < _localGamers.Length; i++)
            {
                if ((!_localGamers[i].IsEmpty) && (_localGamers[i].Gamer.Gamertag == gamertag))
                {
                    return _localGamers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the slot object itself, filled or not, so callers must check IsEmpty. Null is
        /// returned only for an index outside the array.
        /// </summary>
        public GamerData GetSignedInGamer(PlayerIndex playerIndex)
        {
            int index = (int)playerIndex;
            if (index >= 0 && index < _localGamers.Length)
            {
                return _localGamers[index];
            }
            return null;
        }

        public int GetSignedInGamerCount()
        {
            int count = 0;
            for (int i = 0; i < _localGamers.Length; i++)
            {
                if (null != _localGamers[i] && !_localGamers[i].IsEmpty)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// TryGetValue leaves data null when the tag is absent, so a missing gamer gives null.
        /// </summary>
        public GamerData GetNetworkGamer(string gamertag)
        {
            GamerData data = null;
            _remoteGamers.TryGetValue(gamertag, out data);
            return data;
        }

        #endregion


        /// <summary>
        /// GamerSignedIn is posted before the slot is filled. The slot's GamerData is passed as the
        /// async state so that GetProfileCallback writes the profile into that slot.
        /// </summary>
        private void OnPlayerSignedIn(object sender, SignedInEventArgs args)
        {
            lock (_localGamers)
            {
                SignInChangedEventArgs eventArgs = new SignInChangedEventArgs(args.Gamer);
                _eventService.PostEvent(GamerEvent.GamerSignedIn, this, eventArgs);
                _localGamers[(int)args.Gamer.PlayerIndex].Gamer = args.Gamer;
                args.Gamer.BeginGetProfile(GetProfileCallback, _localGamers[(int)args.Gamer.PlayerIndex]);
            }
        }

        /// <summary>
        /// Emptying the slot through the Gamer setter also clears its profile and ready flag.
        /// IsOnline keeps its last value.
        /// </summary>
        private void OnPlayerSignedOut(object sender, SignedOutEventArgs args)
        {
            lock (_localGamers)
            {
                SignInChangedEventArgs eventArgs = new SignInChangedEventArgs(args.Gamer);
                _eventService.PostEvent(GamerEvent.GamerSignedOut, this, eventArgs);
                _localGamers[(int)args.Gamer.PlayerIndex].Gamer = null;
            }
        }

        /// <summary>
        /// A gamertag already present is replaced by a fresh entry, so a rejoining gamer starts
        /// with no profile.
        /// </summary>
        private void OnNetworkPlayerJoined(EventID eventID, object sender, EventComponentArgs args)
        {
            NetworkPlayerStatusChangedEventArgs networkArgs = (NetworkPlayerStatusChangedEventArgs)args;
            string gamertag = networkArgs.Gamer.Gamertag;
            lock (_remoteGamers)
            {
                if (_remoteGamers.ContainsKey(gamertag))
                {
                    _remoteGamers.Remove(gamertag);
                }

                GamerData data = new GamerData(networkArgs.Gamer);
                _remoteGamers.Add(gamertag, data);

                // A local session member reuses the profile already loaded for the signed-in
                // player with the same tag, if that profile is ready. Otherwise the entry stays
                // without a profile and no request is made.
                if (IsLocalGamer(data.Gamer))
                {
                    GamerData signedInData = GetSignedInGamer(data.Gamer.Gamertag);
                    if ((null != signedInData) && (signedInData.IsProfileReady))
                    {
                        data.Profile = signedInData.Profile;
                    }
                }
                else
                {
                    // Remote members get their own profile request; the callback fills this entry
                    // and posts GamerProfileReady.
                    data.Gamer.BeginGetProfile(GetProfileCallback, data);
                }

                _eventService.PostEvent(GamerEvent.RemoteGamerJoined, this,
                    new RemotePlayerStatusChangedEventArgs(data.Gamer as NetworkGamer));
            }
        }

        /// <summary>
        /// Removes the entry by tag and posts RemoteGamerLeft whether or not an entry was present.
        /// </summary>
        private void OnNetworkPlayerLeft(EventID eventID, object sender, EventComponentArgs args)
        {
            NetworkPlayerStatusChangedEventArgs networkArgs = (NetworkPlayerStatusChangedEventArgs)args;
            lock (_remoteGamers)
            {
                if (_remoteGamers.ContainsKey(networkArgs.Gamer.Gamertag))
                {
                    _remoteGamers.Remove(networkArgs.Gamer.Gamertag);
                }

                _eventService.PostEvent(GamerEvent.RemoteGamerLeft, this,
                    new RemotePlayerStatusChangedEventArgs(networkArgs.Gamer));
            }
        }

        /// <summary>
        /// Runs when any profile request completes. An exception from EndGetProfile is swallowed
        /// and no event is posted. A slot whose gamer was set to null in the meantime throws on
        /// gamerData.Gamer and is handled the same way.
        /// </summary>
        private void GetProfileCallback(IAsyncResult result)
        {
            GamerData gamerData = (GamerData)result.AsyncState;

            bool success = true;
            try { gamerData.Profile = gamerData.Gamer.EndGetProfile(result); }
            catch { success = false; }

            if (success)
            {
                ProfileChangedEventArgs args = new ProfileChangedEventArgs(gamerData.Gamer);
                _eventService.PostEvent(GamerEvent.GamerProfileReady, this, args);
            }
        }

        /// <summary>
        /// Detaching here matters because the platform events are static and would otherwise keep
        /// calling this component after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnDisposed(this, EventArgs.Empty);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Removing a new delegate with the same target and method removes the one added in
        /// Initialize.
        /// </summary>
        protected void OnDisposed(Object sender, EventArgs args)
        {
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(OnPlayerSignedIn);
            SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(OnPlayerSignedOut);

            _eventService.Unsubscribe(MatchMakingEvent.NetworkGamerJoined, this);
            _eventService.Unsubscribe(MatchMakingEvent.NetworkGamerLeft, this);
        }

        /// <summary>
        /// Worked example: a slot starts with IsOnline false. If the gamer is already on Live at
        /// sign-in, the first Update posts GamerOnlineStatusChanged with PreviousStatus false and
        /// then records true. The cast holds because local slots are only filled from SignedIn with
        /// a SignedInGamer.
        /// </summary>
        private void UpdateOnlineState()
        {
            lock (_localGamers)
            {
                for (int i = 0; i < _localGamers.Length; ++i)
                {
                    if (!_localGamers[i].IsEmpty)
                    {
                        SignedInGamer gamer = (SignedInGamer)_localGamers[i].Gamer;
                        // If the online state of a signed in gamer has changed since
                        // the last update, post an event
                        if (gamer.IsSignedInToLive != _localGamers[i].IsOnline)
                        {
                            _eventService.PostEvent(GamerEvent.GamerOnlineStatusChanged, this,
                                new OnlineStatusChangedEventArgs(gamer, _localGamers[i].IsOnline));
                        }
                        // Remember the current online state
                        _localGamers[i].IsOnline = gamer.IsSignedInToLive;
                    }
                }
            }
        }

        /// <summary>
        /// Indexed by PlayerIndex. The array object is also the lock for sign-in, sign-out and
        /// online polling.
        /// </summary>
        private GamerData[] _localGamers;
        /// <summary>
        /// Session members keyed by gamertag; the dictionary object is the lock for joins and
        /// leaves.
        /// </summary>
        private Dictionary<string, GamerData> _remoteGamers;
        private IEventService _eventService;
    }
}
