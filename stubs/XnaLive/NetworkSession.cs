// Stand-in for XNA's Xbox LIVE parts (Microsoft.Xna.Framework.Net sessions), which MonoGame lacks; not
// rebuilt: sessions live in this process, with this machine's gamers and the gamers of other
// machines that a test plays through the Simulate* calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    /// <summary>
    /// Eight optional values that describe a session and that a search must match.
    /// </summary>
    public class NetworkSessionProperties
    {
        private int?[] _values = new int?[8];

        public int Count
        {
            get { return _values.Length; }
        }

        public int? this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }

        internal void CopyFrom(NetworkSessionProperties other)
        {
            if (other != null)
            {
                for (int i = 0; i < _values.Length; i++)
                {
                    _values[i] = other._values[i];
                }
            }
        }

        /// <summary>
        /// True when every value set in search equals this one's.
        /// </summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            if (search != null)
            {
                for (int i = 0; i < _values.Length; i++)
                {
                    if (search._values[i].HasValue && search._values[i] != _values[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// A session found by NetworkSession.BeginFind.
    /// </summary>
    public sealed class AvailableNetworkSession
    {
        private NetworkSession _session;
        private string _hostGamertag;

        internal AvailableNetworkSession(NetworkSession session)
        {
            _session = session;
            _hostGamertag = session.Host.Gamertag;
        }

        internal NetworkSession Session
        {
            get { return _session; }
        }

        public string HostGamertag
        {
            get { return _hostGamertag; }
        }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }

        /// <summary>
        /// Nothing is held open.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        private NetworkGamer _gamer;

        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            _gamer = gamer;
        }

        public NetworkGamer Gamer
        {
            get { return _gamer; }
        }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        private NetworkGamer _gamer;

        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            _gamer = gamer;
        }

        public NetworkGamer Gamer
        {
            get { return _gamer; }
        }
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class HostChangedEventArgs : EventArgs
    {
        private NetworkGamer _oldHost;
        private NetworkGamer _newHost;

        public HostChangedEventArgs(NetworkGamer oldHost, NetworkGamer newHost)
        {
            _oldHost = oldHost;
            _newHost = newHost;
        }

        public NetworkGamer OldHost
        {
            get { return _oldHost; }
        }

        public NetworkGamer NewHost
        {
            get { return _newHost; }
        }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        private SignedInGamer _gamer;
        private bool _isCurrentSession;

        public InviteAcceptedEventArgs(SignedInGamer gamer, bool isCurrentSession)
        {
            _gamer = gamer;
            _isCurrentSession = isCurrentSession;
        }

        public SignedInGamer Gamer
        {
            get { return _gamer; }
        }

        public bool IsCurrentSession
        {
            get { return _isCurrentSession; }
        }
    }

    /// <summary>
    /// A session as this machine sees it. Begin* calls complete after they return (see
    /// GamerServicesComponent). Find returns the sessions of this process that have room; joining
    /// adds this machine's signed-in gamers. Gamers joining or leaving, the game starting or ending,
    /// a new host and the packets sent are all delivered by Update. When the host leaves, the first
    /// remaining gamer becomes host if host migration is allowed; otherwise the session is over and
    /// Update throws.
    /// </summary>
    public sealed class NetworkSession : IDisposable
    {
        private static readonly List<NetworkSession> _sessions = new List<NetworkSession>();
        private static NetworkSession _invitedSession;

        private NetworkSessionType _sessionType;
        private NetworkSessionProperties _sessionProperties = new NetworkSessionProperties();
        private List<NetworkGamer> _allGamers = new List<NetworkGamer>();
        private List<LocalNetworkGamer> _localGamers = new List<LocalNetworkGamer>();
        private GamerCollection<NetworkGamer> _allGamersView;
        private GamerCollection<LocalNetworkGamer> _localGamersView;
        private NetworkGamer _host;
        private List<Action> _pendingEvents = new List<Action>();
        private List<Packet> _inTransit = new List<Packet>();
        private bool _gameStarted;
        private bool _hostGone;
        private int _nextId;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<HostChangedEventArgs> HostChanged;

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        private NetworkSession(NetworkSessionType sessionType, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            _sessionType = sessionType;
            MaxGamers = maxGamers;
            PrivateGamerSlots = privateGamerSlots;
            _sessionProperties.CopyFrom(sessionProperties);
            _allGamersView = new GamerCollection<NetworkGamer>(_allGamers);
            _localGamersView = new GamerCollection<LocalNetworkGamer>(_localGamers);
            lock (_sessions)
            {
                _sessions.Add(this);
            }
        }

        public int MaxGamers { get; set; }

        public int PrivateGamerSlots { get; set; }

        public bool AllowHostMigration { get; set; }

        public bool AllowJoinInProgress { get; set; }

        public NetworkSessionProperties SessionProperties
        {
            get { return _sessionProperties; }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return _allGamersView; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return _localGamersView; }
        }

        public NetworkGamer Host
        {
            get { return _host; }
        }

        public bool IsHost
        {
            get { return _host != null && _host.IsLocal; }
        }

        public bool IsDisposed { get; private set; }

        #region Create, find, join

        /// <summary>
        /// XNA requires maxGamers to be from 2 to 31. This stub checks only that maxGamers is at
        /// least the number of local gamers and at least privateGamerSlots.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = CheckLocalGamers(localGamers);
            if (maxGamers < gamers.Count || privateGamerSlots < 0 || privateGamerSlots > maxGamers)
            {
                throw new ArgumentOutOfRangeException("maxGamers");
            }
            NetworkSessionProperties properties = new NetworkSessionProperties();
            properties.CopyFrom(sessionProperties);
            return LiveAsyncResult.Begin(delegate
            {
                NetworkSession session = new NetworkSession(sessionType, maxGamers, privateGamerSlots, properties);
                session.AddLocalGamers(gamers, false);
                return session;
            }, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return LiveAsyncResult.End<NetworkSession>(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            int joiningCount = CheckLocalGamers(localGamers).Count;
            NetworkSessionProperties search = new NetworkSessionProperties();
            search.CopyFrom(searchProperties);
            return LiveAsyncResult.Begin(delegate
            {
                List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
                lock (_sessions)
                {
                    foreach (NetworkSession session in _sessions)
                    {
                        if (session._sessionType == sessionType && session.CanJoin(joiningCount) && session._sessionProperties.Matches(search))
                        {
                            found.Add(new AvailableNetworkSession(session));
                        }
                    }
                }
                return new AvailableNetworkSessionCollection(found);
            }, callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return LiveAsyncResult.End<AvailableNetworkSessionCollection>(result);
        }

        /// <summary>
        /// Joins with every profile signed in on this machine.
        /// </summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            if (availableSession == null)
            {
                throw new ArgumentNullException("availableSession");
            }
            List<SignedInGamer> gamers = CheckLocalGamers(SignedInGamer.SignedInNow());
            return LiveAsyncResult.Begin(delegate
            {
                return availableSession.Session.JoinLocalGamers(gamers, false);
            }, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return LiveAsyncResult.End<NetworkSession>(result);
        }

        /// <summary>
        /// Joins the session of the last accepted invite.
        /// </summary>
        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = CheckLocalGamers(localGamers);
            return LiveAsyncResult.Begin(delegate
            {
                NetworkSession session = _invitedSession;
                if (session == null)
                {
                    throw new InvalidOperationException("No invite has been accepted.");
                }
                _invitedSession = null;
                return session.JoinLocalGamers(gamers, true);
            }, callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return LiveAsyncResult.End<NetworkSession>(result);
        }

        private static List<SignedInGamer> CheckLocalGamers(IEnumerable<SignedInGamer> localGamers)
        {
            if (localGamers == null)
            {
                throw new ArgumentNullException("localGamers");
            }
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            if (gamers.Count == 0 || gamers.Contains(null))
            {
                throw new ArgumentException("A session needs at least one signed-in gamer.", "localGamers");
            }
            return gamers;
        }

        private bool CanJoin(int joiningCount)
        {
            return !IsDisposed && !_hostGone && _localGamers.Count == 0 &&
                (AllowJoinInProgress || !_gameStarted) && _allGamers.Count + joiningCount <= MaxGamers;
        }

        private NetworkSession JoinLocalGamers(List<SignedInGamer> gamers, bool invited)
        {
            if (!CanJoin(gamers.Count))
            {
                throw new InvalidOperationException("The session cannot be joined: it is over, full, playing, or this machine is already in it.");
            }
            AddLocalGamers(gamers, invited);
            return this;
        }

        /// <summary>
        /// This machine sees the session from now on: its gamers, those there before included, are
        /// announced on the next Update.
        /// </summary>
        private void AddLocalGamers(List<SignedInGamer> gamers, bool privateSlot)
        {
            foreach (SignedInGamer signedInGamer in gamers)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, NextId(), signedInGamer, privateSlot);
                _allGamers.Add(gamer);
                _localGamers.Add(gamer);
            }
            if (_host == null)
            {
                _host = _localGamers[0];
            }
            _pendingEvents.Clear();
            foreach (NetworkGamer gamer in _allGamers)
            {
                QueueGamerJoined(gamer);
            }
        }

        private byte NextId()
        {
            if (_nextId > byte.MaxValue)
            {
                throw new InvalidOperationException("No gamer id is left in this session.");
            }
            return (byte)_nextId++;
        }

        #endregion

        #region Running the session

        /// <summary>
        /// Delivers the packets sent since the last Update, then raises the events that happened.
        /// </summary>
        public void Update()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("NetworkSession");
            }

            List<Packet> packets = _inTransit;
            _inTransit = new List<Packet>();
            foreach (Packet packet in packets)
            {
                if (!packet.Recipient.HasLeftSession)
                {
                    packet.Recipient.Inbox.Enqueue(packet);
                }
            }

            List<Action> events = _pendingEvents;
            _pendingEvents = new List<Action>();
            foreach (Action raise in events)
            {
                raise();
            }

            // XNA reports the end of a session through the SessionEnded event, which this stub
            // lacks. Instead, every Update after the host leaves throws here, after delivering
            // that Update's packets and events.
            if (_hostGone)
            {
                throw new InvalidOperationException("The host has left and the session is over.");
            }
        }

        /// <summary>
        /// XNA lets only the host call StartGame and EndGame. This stub does not check who calls
        /// them, and silently ignores a second StartGame or an EndGame when no game is running.
        /// </summary>
        public void StartGame()
        {
            if (!_gameStarted)
            {
                _gameStarted = true;
                _pendingEvents.Add(delegate { Raise(GameStarted, new GameStartedEventArgs()); });
            }
        }

        public void EndGame()
        {
            if (_gameStarted)
            {
                _gameStarted = false;
                _pendingEvents.Add(delegate { Raise(GameEnded, new GameEndedEventArgs()); });
            }
        }

        /// <summary>
        /// This machine leaves the session; its gamers and its view of the others are disposed.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            foreach (NetworkGamer gamer in _allGamers)
            {
                gamer.HasLeftSession = true;
                gamer.IsDisposed = true;
            }
            lock (_sessions)
            {
                _sessions.Remove(this);
            }
            if (_invitedSession == this)
            {
                _invitedSession = null;
            }
        }

        internal void Transmit(NetworkGamer sender, NetworkGamer recipient, byte[] data)
        {
            Packet packet = new Packet();
            packet.Sender = sender;
            packet.Recipient = recipient;
            packet.Data = data;
            _inTransit.Add(packet);
        }

        private void QueueGamerJoined(NetworkGamer gamer)
        {
            _pendingEvents.Add(delegate { Raise(GamerJoined, new GamerJoinedEventArgs(gamer)); });
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        #region Test hooks: other machines

        /// <summary>
        /// For tests only: a session hosted by a gamer of another machine, which BeginFind finds
        /// and this machine can join.
        /// </summary>
        public static NetworkSession SimulateRemoteSession(NetworkSessionType sessionType, string hostGamertag, int maxGamers, NetworkSessionProperties sessionProperties)
        {
            NetworkSession session = new NetworkSession(sessionType, maxGamers, 0, sessionProperties);
            session._host = session.SimulateRemoteGamerJoin(hostGamertag);
            return session;
        }

        /// <summary>
        /// For tests only: a gamer of another machine joins; GamerJoined follows on the next Update.
        /// </summary>
        public NetworkGamer SimulateRemoteGamerJoin(string gamertag)
        {
            if (string.IsNullOrEmpty(gamertag))
            {
                throw new ArgumentNullException("gamertag");
            }
            NetworkGamer gamer = new NetworkGamer(this, NextId(), gamertag, new NetworkMachine(), false);
            _allGamers.Add(gamer);
            QueueGamerJoined(gamer);
            return gamer;
        }

        /// <summary>
        /// For tests only: a gamer of another machine leaves; GamerLeft (and HostChanged when the host
        /// left and migration is allowed) follow on the next Update.
        /// </summary>
        public void SimulateRemoteGamerLeave(NetworkGamer gamer)
        {
            if (gamer == null || gamer.IsLocal || !_allGamers.Contains(gamer))
            {
                throw new ArgumentException("Not a gamer of another machine in this session.", "gamer");
            }
            _allGamers.Remove(gamer);
            gamer.HasLeftSession = true;
            gamer.IsDisposed = true;
            _pendingEvents.Add(delegate { Raise(GamerLeft, new GamerLeftEventArgs(gamer)); });
            if (gamer == _host)
            {
                if (AllowHostMigration && _allGamers.Count > 0)
                {
                    NetworkGamer newHost = _allGamers[0];
                    _host = newHost;
                    _pendingEvents.Add(delegate { Raise(HostChanged, new HostChangedEventArgs(gamer, newHost)); });
                }
                else
                {
                    _hostGone = true;
                }
            }
        }

        /// <summary>
        /// For tests only: takes the packets that reached a gamer of another machine by the last
        /// Update, oldest first.
        /// </summary>
        public List<byte[]> SimulateTakePackets(NetworkGamer remoteGamer)
        {
            if (remoteGamer == null || remoteGamer.IsLocal)
            {
                throw new ArgumentException("Not a gamer of another machine.", "remoteGamer");
            }
            List<byte[]> packets = new List<byte[]>();
            while (remoteGamer.Inbox.Count > 0)
            {
                packets.Add(remoteGamer.Inbox.Dequeue().Data);
            }
            return packets;
        }

        /// <summary>
        /// For tests only: a gamer of another machine sends data to a local gamer; it arrives on the
        /// next Update.
        /// </summary>
        public void SimulateSendData(NetworkGamer remoteSender, LocalNetworkGamer recipient, byte[] data)
        {
            if (remoteSender == null || remoteSender.IsLocal || remoteSender.Session != this)
            {
                throw new ArgumentException("Not a gamer of another machine in this session.", "remoteSender");
            }
            if (recipient == null || recipient.Session != this)
            {
                throw new ArgumentException("Not a local gamer of this session.", "recipient");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Transmit(remoteSender, recipient, (byte[])data.Clone());
        }

        /// <summary>
        /// For tests only: gamer accepts an invite to session; InviteAccepted is raised at once, and
        /// BeginJoinInvited then joins that session.
        /// </summary>
        public static void SimulateInviteAccepted(SignedInGamer gamer, NetworkSession session)
        {
            if (gamer == null)
            {
                throw new ArgumentNullException("gamer");
            }
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            _invitedSession = session;
            EventHandler<InviteAcceptedEventArgs> handler = InviteAccepted;
            if (handler != null)
            {
                handler(null, new InviteAcceptedEventArgs(gamer, session._localGamers.Count > 0));
            }
        }

        #endregion
    }
}
