/*
 * Drives the synchronization service through whole rounds between this program and a second,
 * simulated machine on a system-link session. OtherMachine plays the far side: it hosts or joins,
 * sends serialized event packets as a remote gamer, collects the packets the program sends back
 * and the synchronization events it posts, and leaves the lobby when disposed. CardGameState plays
 * the game's side, reporting live players, patterns and state and recording what the service asks
 * of it. Each test begins a game, starts synchronization, trades requests, data, responses and
 * signoffs keyed by context ID, and ends the game in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Networking.Synchronization;
using Fensavex.Framework.Players;
using Fensavex.Framework.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The Game collection shares one GameFixture with the other test classes, and xUnit runs a
    /// collection's tests one at a time, so each test must end its game and leave its session
    /// before the next one starts.
    /// </summary>
    [Collection("Game")]
    public class SynchronizationTests
    {
        /// <summary>
        /// The test's side of a session: gamers of another machine, played with the project's own
        /// Serializer, and the events the program posts.
        /// </summary>
        public class OtherMachine : IDisposable
        {
            private readonly GameFixture _game;
            /// <summary>
            /// Built from the singleton TypeInfoStorage registrar, so it knows the same registered
            /// types as any other Serializer made from it.
            /// </summary>
            private readonly Serializer _serializer = new Serializer(TypeInfoStorage.Instance.TypeRegistrar);
            /// <summary>
            /// Packets the program sent, each paired with the gamer it reached; TakePackets fills
            /// it and Received removes one match per call, so packets for other events wait for
            /// later calls.
            /// </summary>
            private readonly List<KeyValuePair<NetworkGamer, NetworkEventPacket>> _received = new List<KeyValuePair<NetworkGamer, NetworkEventPacket>>();
            /// <summary>
            /// Events the program posted, recorded by the handlers the constructor subscribes and
            /// removed one match at a time by Heard.
            /// </summary>
            private readonly List<KeyValuePair<EventID, EventComponentArgs>> _heard = new List<KeyValuePair<EventID, EventComponentArgs>>();
            /// <summary>
            /// Host and Join set this before they wait, so Dispose still leaves the lobby when a
            /// wait's assertion fails.
            /// </summary>
            private bool _inSession;

            /// <summary>
            /// Subscribes at construction, before any session exists, so events posted while
            /// hosting or joining are already recorded.
            /// </summary>
            public OtherMachine(GameFixture game, params EventID[] listenTo)
            {
                _game = game;
                foreach (EventID id in listenTo)
                {
                    // Copies the loop variable so each handler records the ID it was subscribed
                    // for under any foreach capture rules; the handler's own eventID parameter is
                    // not used.
                    EventID heardID = id;
                    // Subscribes with this instance as owner, the key Dispose later passes to
                    // UnsubscribeAll.
                    Events.Subscribe(id, this, delegate(EventID eventID, object sender, EventComponentArgs args)
                    {
                        _heard.Add(new KeyValuePair<EventID, EventComponentArgs>(heardID, args));
                    });
                }
            }

            public IEventService Events
            {
                get { return _game.Service<IEventService>(); }
            }

            public IMatchMaking MatchMaking
            {
                get { return _game.Service<IMatchMaking>(); }
            }

            public IPlayerContainer Players
            {
                get { return _game.Service<IPlayerContainer>(); }
            }

            /// <summary>
            /// Casts the profile signed in at index to SignedInGamer; the cast throws if the gamer
            /// container holds another kind.
            /// </summary>
            public static SignedInGamer SignedIn(GameFixture game, PlayerIndex index)
            {
                return (SignedInGamer)game.Service<IGamerContainer>().GetSignedInGamer(index).Gamer;
            }

            /// <summary>
            /// This machine hosts a session of the given profile; the lobby adds its player.
            /// </summary>
            public NetworkSession Host(SignedInGamer gamer)
            {
                _inSession = true;
                MatchMaking.CreateSession(NetworkSessionType.SystemLink, new List<SignedInGamer> { gamer }, 4, 0, false, false, null, null);
                // Waits up to 60 frames for the session to be active and the host's player to
                // exist, so callers can use the player list at once.
                Assert.True(_game.RunUntil(() => MatchMaking.IsSessionActive && Players.FindPlayerByGamertag(gamer.Gamertag) != null, 60));
                return MatchMaking.CurrentNetworkSession;
            }

            /// <summary>
            /// This machine finds and joins a session hosted by a gamer of another machine.
            /// </summary>
            public NetworkSession Join(string hostGamertag)
            {
                _inSession = true;
                // Makes a session hosted under hostGamertag on another machine available before
                // the search begins.
                NetworkSession.SimulateRemoteSession(NetworkSessionType.SystemLink, hostGamertag, 4, null);
                MatchMaking.SearchSession(NetworkSessionType.SystemLink, new List<SignedInGamer> { SignedIn(_game, PlayerIndex.One) }, null, null);
                Assert.True(_game.RunUntil(() => MatchMaking.AvailableSessions != null, 60));
                AvailableNetworkSession found = null;
                // If several sessions share the host's gamertag, the last one listed is kept.
                foreach (AvailableNetworkSession available in MatchMaking.AvailableSessions)
                {
                    if (available.HostGamertag == hostGamertag)
                    {
                        found = available;
                    }
                }
                MatchMaking.JoinSession(found);
                // Besides the host's player, waits for the player count to equal the session's
                // gamer count, so every gamer already in the session has a player.
                Assert.True(_game.RunUntil(() => MatchMaking.IsSessionActive && Players.FindPlayerByGamertag(hostGamertag) != null
                    && Players.Count == MatchMaking.AllGamers.Count, 60));
                return MatchMaking.CurrentNetworkSession;
            }

            public NetworkGamer RemoteJoins(string gamertag)
            {
                // Uses CurrentNetworkSession directly, so Host or Join must have run first; the
                // wait then finds the player by the gamer's network Id.
                NetworkGamer gamer = MatchMaking.CurrentNetworkSession.SimulateRemoteGamerJoin(gamertag);
                Assert.True(_game.RunUntil(() => Players.FindPlayerByID(gamer.Id) != null, 60));
                return gamer;
            }

            /// <summary>
            /// Sends an event from the remote gamer to the local gamer in the same form the
            /// program's packets take here: one NetworkEventPacket written by the project
            /// Serializer.
            /// </summary>
            public void Send(NetworkGamer from, LocalNetworkGamer to, EventID eventID, EventComponentArgs args)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    _serializer.Serialize(new NetworkEventPacket(eventID, args), writer);
                    // Flushes so every written byte has reached the stream before ToArray copies
                    // it.
                    writer.Flush();
                    from.Session.SimulateSendData(from, to, stream.ToArray());
                }
            }

            private void TakePackets(NetworkGamer gamer)
            {
                // Takes the packets that reached gamer; one packet may hold several serialized
                // items, and each becomes its own entry.
                foreach (byte[] data in gamer.Session.SimulateTakePackets(gamer))
                {
                    foreach (object item in _serializer.Deserialize(new BinaryReader(new MemoryStream(data))))
                    {
                        // Every item is cast to NetworkEventPacket, so any other type in a packet
                        // throws here.
                        _received.Add(new KeyValuePair<NetworkGamer, NetworkEventPacket>(gamer, (NetworkEventPacket)item));
                    }
                }
            }

            /// <summary>
            /// Runs frames until a packet with this event (and matching args) has reached gamer;
            /// returns its args, or null when none comes.
            /// </summary>
            public T Received<T>(NetworkGamer gamer, EventID eventID, Func<T, bool> match = null, int maxFrames = 60) where T : EventComponentArgs
            {
                KeyValuePair<NetworkGamer, NetworkEventPacket> found = default(KeyValuePair<NetworkGamer, NetworkEventPacket>);
                // Matches on the receiving gamer, the event ID and, when given, the caller's test
                // on the args after they are cast to T.
                Predicate<KeyValuePair<NetworkGamer, NetworkEventPacket>> isIt = delegate(KeyValuePair<NetworkGamer, NetworkEventPacket> entry)
                {
                    return entry.Key == gamer && entry.Value.ID == eventID && (match == null || match((T)entry.Value.Args));
                };
                // Packets are taken afresh each time the condition is checked, so one arriving on
                // a later frame is still seen; after maxFrames with no match the method returns
                // null, which tests use to assert that nothing was sent.
                if (!_game.RunUntil(delegate { TakePackets(gamer); return _received.Exists(isIt); }, maxFrames))
                {
                    return null;
                }
                // Only the first matching entry is taken out, so two equal packets need two calls.
                found = _received.Find(isIt);
                _received.Remove(found);
                return (T)found.Value.Args;
            }

            /// <summary>
            /// Runs frames until the event has been posted (and matches); returns its args, or null.
            /// </summary>
            public T Heard<T>(EventID eventID, Func<T, bool> match = null, int maxFrames = 60) where T : EventComponentArgs
            {
                Predicate<KeyValuePair<EventID, EventComponentArgs>> isIt = delegate(KeyValuePair<EventID, EventComponentArgs> entry)
                {
                    return entry.Key == eventID && (match == null || match((T)entry.Value));
                };
                // Nothing is taken here: the subscribed handlers fill _heard while the program
                // posts events during the frames run.
                if (!_game.RunUntil(() => _heard.Exists(isIt), maxFrames))
                {
                    return null;
                }
                KeyValuePair<EventID, EventComponentArgs> found = _heard.Find(isIt);
                _heard.Remove(found);
                return (T)found.Value;
            }

            /// <summary>
            /// Stops listening; after a session, leaves the lobby as its exit request does: players
            /// and session gone.
            /// </summary>
            public void Dispose()
            {
                // Unsubscribing first means no handler of this instance records the events of the
                // exit that follows.
                Events.UnsubscribeAll(this);
                if (_inSession)
                {
                    // Posts the exit with this instance as sender and no args, then waits up to 60
                    // frames until the session is inactive and no players remain, so the next test
                    // starts with an empty lobby.
                    Events.PostEvent(MatchMakingEvent.RequestLobbyExit, this, null);
                    Assert.True(_game.RunUntil(() => !MatchMaking.IsSessionActive && Players.Count == 0, 60));
                }
                _game.RunFrames(1);
            }
        }

        /// <summary>
        /// The game's side of the synchronization, as the caller brings it: the players in the game,
        /// the pattern each holds and the state handed between machines.
        /// </summary>
        private class CardGameState : ISynchronizationHelper
        {
            /// <summary>
            /// Gamer Ids of the players in the game; both player-list methods report it, the count
            /// as its length. Empty by default.
            /// </summary>
            public int[] LivePlayers = new int[0];
            /// <summary>
            /// Returned by IsPatternInSync for every player and pattern; false by default, so every
            /// pattern counts as out of step.
            /// </summary>
            public bool PatternsInSync;
            /// <summary>
            /// Returned by GetSyncData; tests set it to the text they expect in the host's data
            /// request.
            /// </summary>
            public object State = "state";
            /// <summary>
            /// Each value passed to ApplySyncData, in order; tests compare it whole, so a second or
            /// stale apply shows up.
            /// </summary>
            public List<object> Applied = new List<object>();
            /// <summary>
            /// Counts of PrepareSyncPattern and ReleaseSyncPattern calls, checked after a round.
            /// </summary>
            public int Prepared;
            public int Released;

            public int GetLiveInGamePlayerCount()
            {
                return LivePlayers.Length;
            }

            public int[] GetInGameLivePlayers()
            {
                return LivePlayers;
            }

            public bool IsPlayerShouldSync(IPlayer player)
            {
                return player is ILocalPlayer;
            }

            public void PrepareSyncPattern(IPlayer player)
            {
                Prepared++;
            }

            /// <summary>
            /// Built from the player's Name; the peer test expects it to match the local gamer's
            /// gamertag.
            /// </summary>
            public object GetSyncPattern(IPlayer player)
            {
                return "pattern of " + player.Name;
            }

            public void ReleaseSyncPattern(IPlayer player)
            {
                Released++;
            }

            public bool IsPatternInSync(IPlayer player, object syncPattern)
            {
                return PatternsInSync;
            }

            public object GetSyncData(IPlayer player)
            {
                return State;
            }

            public void ApplySyncData(IPlayer player, object syncData)
            {
                Applied.Add(syncData);
            }
        }

        private readonly GameFixture _game;

        public SynchronizationTests(GameFixture game)
        {
            _game = game;
        }

        private static EventID[] SyncEvents
        {
            get
            {
                return new EventID[] { SynchronizationEvents.SynchronizationStarted, SynchronizationEvents.SynchronizationReady, SynchronizationEvents.SyncDataApplied };
            }
        }

        [Fact]
        public void HostRoundWithAPeerOfAnotherMachineReachesSynchronizationReady()
        {
            ISynchronizationService sync = _game.Service<ISynchronizationService>();
            using (OtherMachine other = new OtherMachine(_game, SyncEvents))
            {
                // This machine hosts with the profile at PlayerIndex.One, then a remote gamer
                // joins; both are live in the game.
                NetworkSession session = other.Host(OtherMachine.SignedIn(_game, PlayerIndex.One));
                LocalNetworkGamer host = session.LocalGamers[0];
                NetworkGamer peer = other.RemoteJoins("SyncPeer");
                CardGameState state = new CardGameState();
                state.LivePlayers = new int[] { host.Id, peer.Id };
                state.State = "deck after the deal";
                try
                {
                    // BeginGame hands the service the game's state before synchronization begins;
                    // EndGame in the finally block closes the game even when an assertion fails.
                    sync.BeginGame(state);
                    sync.BeginSynchronization();
                    Assert.NotNull(other.Heard<SynchronizationStartedArgs>(SynchronizationEvents.SynchronizationStarted));

                    // The peer asks with a pattern out of step: the host sends it the state.
                    other.Send(peer, host, SynchronizationEvents.NetworkSyncRequest, new SynchronizationRequestArgs(7, "old pattern", new int[] { host.Id, peer.Id }));
                    // The host answers context 7 with a data request carrying State, since the
                    // pattern counts as out of step and the peer lists the same live players.
                    SynchronizationDataRequestArgs data = other.Received<SynchronizationDataRequestArgs>(peer, SynchronizationEvents.NetworkSyncDataRequest);
                    Assert.Equal(7u, data.ContextID);
                    Assert.Equal("deck after the deal", data.SyncData);
                    // Still pending: the host waits for the peer's data response.
                    Assert.True(sync.IsSynchronizationPending());

                    other.Send(peer, host, SynchronizationEvents.NetworkSyncDataResponse, new SynchronizationDataResponseArgs(7));
                    // On the matching response the host posts SynchronizationReady and sends the
                    // peer a signoff for the same context.
                    Assert.NotNull(other.Heard<SynchronizationFinishedArgs>(SynchronizationEvents.SynchronizationReady));
                    Assert.Equal(7u, other.Received<SynchronizationSignoffArgs>(peer, SynchronizationEvents.NetworkSyncSignoffRequest).ContextID);
                    Assert.False(sync.IsSynchronizationPending());
                    Assert.Equal(1, state.Prepared);
                    Assert.Equal(1, state.Released);
                }
                finally
                {
                    sync.EndGame();
                }
            }
        }

        [Fact]
        public void PeerRoundWithTheHostOfAnotherMachineAppliesItsStateAndEndsOnSignoff()
        {
            ISynchronizationService sync = _game.Service<ISynchronizationService>();
            using (OtherMachine other = new OtherMachine(_game, SyncEvents))
            {
                // This machine joins a session hosted on the other machine by SyncHost.
                NetworkSession session = other.Join("SyncHost");
                NetworkGamer host = session.Host;
                LocalNetworkGamer local = session.LocalGamers[0];
                // The player the lobby made for the local gamer; the service is expected to name
                // it in SyncDataApplied.
                IPlayer localPlayer = other.Players.FindPlayerByID(local.Id);
                CardGameState state = new CardGameState();
                state.LivePlayers = new int[] { host.Id, local.Id };
                try
                {
                    sync.BeginGame(state);
                    sync.BeginSynchronization();
                    // As a peer, beginning synchronization sends the host a request with the local
                    // player's pattern and the live Ids in the order the state gives them.
                    SynchronizationRequestArgs request = other.Received<SynchronizationRequestArgs>(host, SynchronizationEvents.NetworkSyncRequest);
                    Assert.Equal("pattern of " + local.Gamertag, request.SyncPattern);
                    Assert.Equal(new int[] { host.Id, local.Id }, request.InGameLivePlayers);

                    // The host answers with the request's own context ID, so the peer accepts the
                    // data.
                    other.Send(host, local, SynchronizationEvents.NetworkSyncDataRequest, new SynchronizationDataRequestArgs(request.ContextID, "deck after the deal"));
                    SyncDataAppliedArgs applied = other.Heard<SyncDataAppliedArgs>(SynchronizationEvents.SyncDataApplied);
                    Assert.Same(localPlayer, applied.Player);
                    Assert.Equal(new object[] { "deck after the deal" }, state.Applied.ToArray());

                    // The table shows the new state; the peer tells the host it is in step.
                    other.Events.PostEvent(SynchronizationEvents.UIGameStateChangeReflected, this, new UIGameStateChangeReflectedArgs(localPlayer, applied.ContextID));
                    // Once the table reports the change as shown, the peer sends the host a data
                    // response that echoes the request's context; it stays pending until the
                    // signoff.
                    Assert.Equal(request.ContextID, other.Received<SynchronizationDataResponseArgs>(host, SynchronizationEvents.NetworkSyncDataResponse).ContextID);
                    Assert.True(sync.IsSynchronizationPending());

                    other.Send(host, local, SynchronizationEvents.NetworkSyncSignoffRequest, new SynchronizationSignoffArgs(request.ContextID));
                    Assert.NotNull(other.Heard<SynchronizationFinishedArgs>(SynchronizationEvents.SynchronizationReady));
                    Assert.False(sync.IsSynchronizationPending());
                    Assert.Equal(1, state.Released);
                }
                finally
                {
                    sync.EndGame();
                }
            }
        }

        [Fact]
        public void HostHoldsItsStateBackFromAPeerThatSeesOtherPlayersAndIgnoresStaleAnswers()
        {
            ISynchronizationService sync = _game.Service<ISynchronizationService>();
            using (OtherMachine other = new OtherMachine(_game, SyncEvents))
            {
                NetworkSession session = other.Host(OtherMachine.SignedIn(_game, PlayerIndex.One));
                LocalNetworkGamer host = session.LocalGamers[0];
                NetworkGamer peer = other.RemoteJoins("SyncPeer");
                CardGameState state = new CardGameState();
                state.LivePlayers = new int[] { host.Id, peer.Id };
                try
                {
                    sync.BeginGame(state);
                    sync.BeginSynchronization();
                    // Request 7 lists only the host while the state has host and peer live, so the
                    // host holds its state back.
                    other.Send(peer, host, SynchronizationEvents.NetworkSyncRequest, new SynchronizationRequestArgs(7, "old pattern", new int[] { host.Id }));
                    // Ten frames with no data request for the peer count as held back.
                    Assert.Null(other.Received<SynchronizationDataRequestArgs>(peer, SynchronizationEvents.NetworkSyncDataRequest, null, 10));

                    // Request 8 lists the same players, so it gets the state under its own
                    // context.
                    other.Send(peer, host, SynchronizationEvents.NetworkSyncRequest, new SynchronizationRequestArgs(8, "old pattern", new int[] { host.Id, peer.Id }));
                    Assert.Equal(8u, other.Received<SynchronizationDataRequestArgs>(peer, SynchronizationEvents.NetworkSyncDataRequest).ContextID);
                    // A response for the superseded context 7 does not finish the round within ten
                    // frames.
                    other.Send(peer, host, SynchronizationEvents.NetworkSyncDataResponse, new SynchronizationDataResponseArgs(7));
                    Assert.Null(other.Heard<SynchronizationFinishedArgs>(SynchronizationEvents.SynchronizationReady, null, 10));
                    other.Send(peer, host, SynchronizationEvents.NetworkSyncDataResponse, new SynchronizationDataResponseArgs(8));
                    Assert.NotNull(other.Heard<SynchronizationFinishedArgs>(SynchronizationEvents.SynchronizationReady));

                    // A peer whose pattern is already in step is ready without being sent the state.
                    state.PatternsInSync = true;
                    // A second round on the same game, now with every pattern reported in step.
                    sync.BeginSynchronization();
                    // Request 9 again lists only the host, yet with the pattern in step the host
                    // is ready.
                    other.Send(peer, host, SynchronizationEvents.NetworkSyncRequest, new SynchronizationRequestArgs(9, "pattern", new int[] { host.Id }));
                    Assert.NotNull(other.Heard<SynchronizationFinishedArgs>(SynchronizationEvents.SynchronizationReady));
                    // Checks over a single frame that no state went to the peer for this round.
                    Assert.Null(other.Received<SynchronizationDataRequestArgs>(peer, SynchronizationEvents.NetworkSyncDataRequest, null, 1));
                }
                finally
                {
                    sync.EndGame();
                }
            }
        }

        [Fact]
        public void PeerIgnoresStateForAnOldRequestAndAsksAgainWhenAGamerLeaves()
        {
            ISynchronizationService sync = _game.Service<ISynchronizationService>();
            using (OtherMachine other = new OtherMachine(_game, SyncEvents))
            {
                NetworkSession session = other.Join("SyncHost");
                NetworkGamer host = session.Host;
                LocalNetworkGamer local = session.LocalGamers[0];
                // A second remote gamer joins so that its leaving can change the session
                // mid-round.
                NetworkGamer leaver = other.RemoteJoins("Leaver");
                CardGameState state = new CardGameState();
                try
                {
                    sync.BeginGame(state);
                    sync.BeginSynchronization();
                    uint first = other.Received<SynchronizationRequestArgs>(host, SynchronizationEvents.NetworkSyncRequest).ContextID;

                    // The gamer leaving makes the peer send a fresh request under a new context.
                    session.SimulateRemoteGamerLeave(leaver);
                    uint second = other.Received<SynchronizationRequestArgs>(host, SynchronizationEvents.NetworkSyncRequest).ContextID;
                    Assert.NotEqual(first, second);

                    // Data for the first, superseded context is not applied within ten frames; the
                    // array check below confirms only the current data reached ApplySyncData.
                    other.Send(host, local, SynchronizationEvents.NetworkSyncDataRequest, new SynchronizationDataRequestArgs(first, "stale deck"));
                    Assert.Null(other.Heard<SyncDataAppliedArgs>(SynchronizationEvents.SyncDataApplied, null, 10));
                    other.Send(host, local, SynchronizationEvents.NetworkSyncDataRequest, new SynchronizationDataRequestArgs(second, "deck"));
                    Assert.Equal(second, other.Heard<SyncDataAppliedArgs>(SynchronizationEvents.SyncDataApplied).ContextID);
                    Assert.Equal(new object[] { "deck" }, state.Applied.ToArray());
                }
                finally
                {
                    sync.EndGame();
                }
            }
        }

        [Fact]
        public void WhenTheHostMigratesToThisMachineItSynchronizesAsTheHost()
        {
            ISynchronizationService sync = _game.Service<ISynchronizationService>();
            using (OtherMachine other = new OtherMachine(_game, SyncEvents))
            {
                NetworkSession session = other.Join("SyncHost");
                // Host migration is allowed so that the host leaving hands the host role to this
                // machine instead of ending the session.
                session.AllowHostMigration = true;
                LocalNetworkGamer local = session.LocalGamers[0];
                CardGameState state = new CardGameState();
                // Only the local gamer is live, so the round as host has no peer to exchange with.
                state.LivePlayers = new int[] { local.Id };
                try
                {
                    sync.BeginGame(state);
                    // OnHostChanged reports false while the host is still on the other machine.
                    Assert.False(sync.OnHostChanged(state));

                    session.SimulateRemoteGamerLeave(session.Host);
                    // Waits up to ten frames for migration to make the local gamer host, after
                    // which OnHostChanged reports true and the round runs as host.
                    Assert.True(_game.RunUntil(() => local.IsHost, 10));
                    Assert.True(sync.OnHostChanged(state));
                    sync.BeginSynchronization();
                    Assert.NotNull(other.Heard<SynchronizationFinishedArgs>(SynchronizationEvents.SynchronizationReady));
                }
                finally
                {
                    sync.EndGame();
                }
            }
        }
    }
}
