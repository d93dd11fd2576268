/*
 * Holds the shared helper for the network tests and the match-making tests themselves.
 * NetworkTestHelper subscribes to the event ids it is given and keeps every posted event in order.
 * Its waits run game frames until a matching record appears or RunUntil reports failure. For the
 * far side of a simulated session, it serializes packets the way the program does, injects them as
 * if a remote gamer sent them, and deserializes what the program sends that gamer into a list it
 * keeps. The tests create, search, join and leave sessions through IMatchMaking and check the
 * events and state after each step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Players;
using Fensavex.Framework.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Records the events a test waits for; shared by the network test classes. Disposing leaves
    /// the game as found: handlers gone, session left, players removed.
    /// </summary>
    internal class NetworkTestHelper : IDisposable
    {
        private readonly GameFixture _game;
        /// <summary>
        /// Holds every event posted under a subscribed id, in posting order, until Clear, so a wait
        /// can match an event posted well before it was called.
        /// </summary>
        private readonly List<KeyValuePair<EventID, EventComponentArgs>> _posted = new List<KeyValuePair<EventID, EventComponentArgs>>();

        public NetworkTestHelper(GameFixture game, params EventID[] ids)
        {
            _game = game;
            foreach (EventID id in ids)
            {
                // The handler is owned by this helper, so the one UnsubscribeAll in Dispose
                // removes every subscription made here.
                Events.Subscribe(id, this, delegate(EventID e, object sender, EventComponentArgs args) { _posted.Add(new KeyValuePair<EventID, EventComponentArgs>(e, args)); });
            }
            _game.RunFrames(2);
        }

        public IEventService Events { get { return _game.Service<IEventService>(); } }

        public IMatchMaking MatchMaking { get { return _game.Service<IMatchMaking>(); } }

        public IPlayerContainer Players { get { return _game.Service<IPlayerContainer>(); } }

        public List<SignedInGamer> SignedIn()
        {
            IGamerContainer gamers = _game.Service<IGamerContainer>();
            // Only the gamer at PlayerIndex.One is used; the wait fails the test if that index
            // never signs in.
            Assert.True(_game.RunUntil(() => gamers.IsSignedInGamer(PlayerIndex.One)));
            return new List<SignedInGamer> { (SignedInGamer)gamers.GetSignedInGamer(PlayerIndex.One).Gamer };
        }

        /// <summary>
        /// Runs frames until an event with id (and args matching) was posted; returns its args.
        /// </summary>
        public T WaitFor<T>(EventID id, Func<T, bool> match = null) where T : EventComponentArgs
        {
            // Find is rerun on every frame, and its last result is what the method returns once
            // RunUntil reports true.
            T found = null;
            Assert.True(_game.RunUntil(delegate
            {
                found = Find(id, match);
                return found != null;
            }, 120), "no " + id.Name);
            return found;
        }

        /// <summary>
        /// Runs frames until an event with id was posted, whatever its args.
        /// </summary>
        public void WaitFor(EventID id)
        {
            // A record posted with null args would read as not found through Find, so this
            // overload counts records under the id instead.
            Assert.True(_game.RunUntil(() => Count(id) > 0, 120), "no " + id.Name);
        }

        /// <summary>
        /// Returns the first record in posting order whose id matches and, if a predicate is given,
        /// whose args pass it. Each record with the id is cast to T before the predicate sees it,
        /// so T must be the args type posted under that id.
        /// </summary>
        public T Find<T>(EventID id, Func<T, bool> match = null) where T : EventComponentArgs
        {
            foreach (KeyValuePair<EventID, EventComponentArgs> p in _posted)
            {
                if (p.Key == id && (match == null || match((T)p.Value)))
                {
                    return (T)p.Value;
                }
            }
            return null;
        }

        public int Count(EventID id)
        {
            // Counts every record under the id, repeats included.
            return _posted.FindAll(p => p.Key == id).Count;
        }

        /// <summary>
        /// Tests call this between two searches so that the earlier search result can't satisfy the
        /// next wait.
        /// </summary>
        public void Clear()
        {
            _posted.Clear();
            _packets.Clear();
        }

        private readonly Serializer _serializer = new Serializer(TypeInfoStorage.Instance.TypeRegistrar);
        /// <summary>
        /// Packets taken from each remote gamer, tagged with that gamer; they accumulate, so later
        /// waits and counts also see packets read earlier.
        /// </summary>
        private readonly List<KeyValuePair<NetworkGamer, NetworkEventPacket>> _packets = new List<KeyValuePair<NetworkGamer, NetworkEventPacket>>();

        /// <summary>
        /// Plays another machine: a gamer of it sends an event to a local gamer, serialized as
        /// the program serializes its packets.
        /// </summary>
        public void Send(NetworkGamer remote, LocalNetworkGamer to, EventID id, EventComponentArgs args)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Wraps the id and args in the same NetworkEventPacket type that TakePackets expects
            // when reading.
            _serializer.Serialize(new NetworkEventPacket(id, args), writer);
            // Flush comes before ToArray so that nothing the writer buffered is left out of the
            // bytes sent.
            writer.Flush();
            remote.Session.SimulateSendData(remote, to, stream.ToArray());
        }

        /// <summary>
        /// Plays another machine: runs frames until an event with id has reached the remote
        /// gamer as a packet; returns its args.
        /// </summary>
        public T WaitForPacket<T>(NetworkGamer remote, EventID id) where T : EventComponentArgs
        {
            NetworkEventPacket found = null;
            Assert.True(_game.RunUntil(delegate
            {
                TakePackets(remote);
                // List.Find returns a default pair when nothing matches, and its null Value reads
                // as not found. With several matches the oldest is returned, so a second wait for
                // the same id returns the same packet.
                found = _packets.Find(p => p.Key == remote && p.Value.ID == id).Value;
                return found != null;
            }, 120), "no packet " + id.Name + ": " + string.Join(",", _packets.ConvertAll(p => p.Value.ID.Name)) + " players " + Players.Count);
            return (T)found.Args;
        }

        public int PacketCount(NetworkGamer remote, EventID id)
        {
            // Takes any pending packets first, so the count includes those that arrived since the
            // last wait.
            TakePackets(remote);
            return _packets.FindAll(p => p.Key == remote && p.Value.ID == id).Count;
        }

        /// <summary>
        /// Each packet taken must hold only whole NetworkEventPackets.
        /// </summary>
        private void TakePackets(NetworkGamer remote)
        {
            foreach (byte[] data in remote.Session.SimulateTakePackets(remote))
            {
                // Each object deserialized from a data block goes through Assert.IsType, which
                // fails the test for any other type.
                foreach (object packet in _serializer.Deserialize(new BinaryReader(new MemoryStream(data))))
                {
                    _packets.Add(new KeyValuePair<NetworkGamer, NetworkEventPacket>(remote, Assert.IsType<NetworkEventPacket>(packet)));
                }
            }
        }

        public void Dispose()
        {
            Events.UnsubscribeAll(this);
            MatchMaking.LeaveSession();
            MatchMaking.Rules = null;
            Players.RemoveAll();
            // The closing frames let the game handle the leave and removals before the next test
            // builds its own helper.
            _game.RunFrames(3);
        }
    }

    /// <summary>
    /// Maps the rules (an int) to the first session property.
    /// </summary>
    internal class RulesPropertyHelper : IMatchMakingHelper
    {
        public NetworkSessionProperties FillSessionProperties(object dataRules)
        {
            // dataRules must be a boxed int, and the cast fails for anything else, including null.
            // Rules 7 give property 0 a value of 7, which the first test reads back.
            NetworkSessionProperties properties = new NetworkSessionProperties();
            properties[0] = (int)dataRules;
            return properties;
        }
    }

    [Collection("Game")]
    public class MatchMakingTests
    {
        private readonly GameFixture _game;

        public MatchMakingTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void CreatedSessionHostsTheSignedInGamerRepostsSessionEventsAndLeaveEndsIt()
        {
            using (NetworkTestHelper net = new NetworkTestHelper(_game, MatchMakingEvent.NetworkSessionCreated, MatchMakingEvent.NetworkGamerJoined,
                MatchMakingEvent.NetworkGamerLeft, MatchMakingEvent.NetworkSessionStatusChanged, MatchMakingEvent.NetworkSessionEnd))
            {
                IMatchMaking mm = net.MatchMaking;
                List<SignedInGamer> gamers = net.SignedIn();
                // The arguments give 4 players, host migration on, join in progress off, rules 7,
                // and the helper that puts the rules in property 0.
                mm.CreateSession(NetworkSessionType.SystemLink, gamers, 4, 0, true, false, 7, new RulesPropertyHelper());
                // Creation finishes only in later frames, so right after the call no session is
                // active.
                Assert.False(mm.IsSessionActive);

                Assert.Equal(NetworkSessionCreateResultArgs.CreateResults.CreateResultOK, net.WaitFor<NetworkSessionCreateResultArgs>(MatchMakingEvent.NetworkSessionCreated).CreateResult);
                Assert.True(mm.IsSessionActive);
                Assert.True(mm.Host.IsLocal);
                Assert.Equal(gamers[0].Gamertag, mm.LocalGamers[0].Gamertag);
                Assert.Equal(7, mm.Rules);
                HostSessionData data = mm.HostData;
                Assert.Equal(4, data.MaxPlayers);
                Assert.True(data.AllowHostMigration);
                Assert.False(data.AllowJoinInProgress);
                Assert.Equal(7, mm.CurrentSession.SessionProperties[0]);
                // The host's own gamer is also reported through NetworkGamerJoined.
                net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.NetworkGamerJoined, a => a.Gamer == mm.LocalGamers[0]);

                NetworkGamer remote = mm.CurrentSession.SimulateRemoteGamerJoin("Remote1");
                net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.NetworkGamerJoined, a => a.Gamer == remote);
                // StartGame and EndGame on the session each come back as a status change: game,
                // then lobby.
                mm.CurrentSession.StartGame();
                net.WaitFor<NetworkSessionStatusChangedArgs>(MatchMakingEvent.NetworkSessionStatusChanged, a => a.Status == NetworkSessionStatusChangedArgs.SessionStatus.SessionStatusGame);
                mm.CurrentSession.EndGame();
                net.WaitFor<NetworkSessionStatusChangedArgs>(MatchMakingEvent.NetworkSessionStatusChanged, a => a.Status == NetworkSessionStatusChangedArgs.SessionStatus.SessionStatusLobby);
                mm.CurrentSession.SimulateRemoteGamerLeave(remote);
                net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.NetworkGamerLeft, a => a.Gamer == remote);

                mm.LeaveSession();
                net.WaitFor(MatchMakingEvent.NetworkSessionEnd);
                Assert.False(mm.IsSessionActive);
                Assert.Null(mm.Host);
                Assert.Null(mm.HostData);
            }
        }

        [Fact]
        public void SearchFindsOnlyMatchingSessionsAndJoinSeesTheHostMigrate()
        {
            using (NetworkTestHelper net = new NetworkTestHelper(_game, MatchMakingEvent.NetworkSessionSearch, MatchMakingEvent.NetworkSessionJoin,
                MatchMakingEvent.NetworkGamerJoined, MatchMakingEvent.NetworkSessionHostMigrated))
            {
                IMatchMaking mm = net.MatchMaking;
                List<SignedInGamer> gamers = net.SignedIn();
                // The remote session's property 0 holds 3, and migration is allowed so the host
                // role can pass to the second gamer.
                NetworkSession other = NetworkSession.SimulateRemoteSession(NetworkSessionType.SystemLink, "RemoteHost", 4, new RulesPropertyHelper().FillSessionProperties(3));
                other.AllowHostMigration = true;
                NetworkGamer second = other.SimulateRemoteGamerJoin("Remote2");
                try
                {
                    // A search for rules 5 doesn't match property 0 of 3 and yields an empty list;
                    // a second search while the first is still running throws
                    // InvalidOperationException.
                    mm.SearchSession(NetworkSessionType.SystemLink, gamers, 5, new RulesPropertyHelper());
                    Assert.Throws<InvalidOperationException>(() => mm.SearchSession(NetworkSessionType.SystemLink, gamers, 5, new RulesPropertyHelper()));
                    Assert.Empty(net.WaitFor<NetworkSessionSearchResultArgs>(MatchMakingEvent.NetworkSessionSearch).Sessions);

                    // Clear drops the empty result, which would otherwise satisfy the next wait.
                    net.Clear();
                    mm.SearchSession(NetworkSessionType.SystemLink, gamers, 3, new RulesPropertyHelper());
                    NetworkSessionSearchResultArgs found = net.WaitFor<NetworkSessionSearchResultArgs>(MatchMakingEvent.NetworkSessionSearch);
                    Assert.Equal(NetworkSessionSearchResultArgs.SearchResults.SearchResultOK, found.SearchResult);
                    Assert.Equal("RemoteHost", Assert.Single(found.Sessions).HostGamertag);
                    // The found list itself becomes AvailableSessions, and it is dropped once a
                    // session is joined.
                    Assert.Same(found.Sessions, mm.AvailableSessions);

                    mm.JoinSession(mm.AvailableSessions[0]);
                    Assert.Equal(NetworkSessionJoinResultArgs.JoinResults.JoinResultOK, net.WaitFor<NetworkSessionJoinResultArgs>(MatchMakingEvent.NetworkSessionJoin).JoinResult);
                    Assert.Null(mm.AvailableSessions);
                    Assert.Same(other, mm.CurrentSession);
                    Assert.False(mm.Host.IsLocal);
                    // IsPlayerLocal tells the joiner's gamer apart from the remote host by id.
                    Assert.True(mm.IsPlayerLocal(mm.LocalGamers[0].Id));
                    Assert.False(mm.IsPlayerLocal(mm.Host.Id));
                    net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.NetworkGamerJoined, a => a.Gamer == second);
                    net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.NetworkGamerJoined, a => a.Gamer == mm.LocalGamers[0]);

                    // When the host leaves, the second gamer becomes host and is named in the
                    // event.
                    other.SimulateRemoteGamerLeave(mm.Host);
                    Assert.Same(second, net.WaitFor<NetworkSessionHostMigratedEventArgs>(MatchMakingEvent.NetworkSessionHostMigrated).Host);
                    Assert.Same(second, mm.Host);
                }
                finally
                {
                    other.Dispose();
                }
            }
        }

        [Fact]
        public void HostLeavingWithoutMigrationSpoilsTheSessionAndAJoinThatFailsReportsError()
        {
            using (NetworkTestHelper net = new NetworkTestHelper(_game, MatchMakingEvent.NetworkSessionSearch, MatchMakingEvent.NetworkSessionJoin,
                MatchMakingEvent.NetworkSessionSpoiled))
            {
                IMatchMaking mm = net.MatchMaking;
                List<SignedInGamer> gamers = net.SignedIn();
                // A maximum of 2 with the host leaves one slot; filling that slot after the search
                // makes the later join fail.
                NetworkSession full = NetworkSession.SimulateRemoteSession(NetworkSessionType.PlayerMatch, "FullHost", 2, null);
                NetworkSession other = NetworkSession.SimulateRemoteSession(NetworkSessionType.PlayerMatch, "RemoteHost", 4, null);
                try
                {
                    mm.SearchSession(NetworkSessionType.PlayerMatch, gamers, null, null);
                    NetworkSessionSearchResultArgs found = net.WaitFor<NetworkSessionSearchResultArgs>(MatchMakingEvent.NetworkSessionSearch);
                    Assert.Equal(2, found.Sessions.Count);

                    // The session filled up between the search and the join.
                    full.SimulateRemoteGamerJoin("Late");
                    // The test doesn't rely on the order of results: the full session is picked by
                    // its host gamertag.
                    mm.JoinSession(found.Sessions[0].HostGamertag == "FullHost" ? found.Sessions[0] : found.Sessions[1]);
                    Assert.Equal(NetworkSessionJoinResultArgs.JoinResults.JoinResultError, net.WaitFor<NetworkSessionJoinResultArgs>(MatchMakingEvent.NetworkSessionJoin).JoinResult);
                    // A failed join leaves no active session, and the search and join below start
                    // from that state.
                    Assert.False(mm.IsSessionActive);

                    net.Clear();
                    mm.SearchSession(NetworkSessionType.PlayerMatch, gamers, null, null);
                    // The now full session is left out of the results, so exactly one session is
                    // found.
                    mm.JoinSession(Assert.Single(net.WaitFor<NetworkSessionSearchResultArgs>(MatchMakingEvent.NetworkSessionSearch).Sessions));
                    Assert.Equal(NetworkSessionJoinResultArgs.JoinResults.JoinResultOK, net.WaitFor<NetworkSessionJoinResultArgs>(MatchMakingEvent.NetworkSessionJoin).JoinResult);

                    // Host migration isn't turned on for this session, and the host leaving posts
                    // NetworkSessionSpoiled while the session still reads as active.
                    other.SimulateRemoteGamerLeave(mm.Host);
                    net.WaitFor(MatchMakingEvent.NetworkSessionSpoiled);
                    Assert.True(mm.IsSessionActive);
                }
                finally
                {
                    // Both simulated sessions are disposed even if an assert fails.
                    full.Dispose();
                    other.Dispose();
                }
            }
        }
    }
}
