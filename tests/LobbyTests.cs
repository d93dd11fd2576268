/*
 * Checks the lobby handshake over simulated sessions, with the test acting as the other machine's
 * gamers through NetworkTestHelper. On the host, it watches which packets reach a remote gamer
 * after it joins (rules, rules-ready, avatar), answers with that remote's own ready and avatar
 * packets, and follows the start and exit of the game. On a joiner, it plays the host: it sends
 * rules, reads the replies, marks both sides ready for the lobby screen, and checks that a start
 * request from a joiner sends nothing. Each test disposes its helper, which leaves the session and
 * removes all players.
 */
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Players;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The lobby (LobbyHandler) on the host and on a joiner, the test playing the gamers of the
    /// other machine.
    /// </summary>
    [Collection("Game")]
    public class LobbyTests
    {
        private readonly GameFixture _game;

        public LobbyTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Each test gets a fresh helper recording just these ids; including
        /// NetworkLobbyGameStarted lets a test count start events posted locally.
        /// </summary>
        private NetworkTestHelper Helper()
        {
            return new NetworkTestHelper(_game, MatchMakingEvent.NetworkSessionCreated, MatchMakingEvent.NetworkSessionJoin, MatchMakingEvent.NetworkSessionSearch,
                MatchMakingEvent.LobbyPlayerJoined, MatchMakingEvent.PlayerAvatarChanged, MatchMakingEvent.NetworkSessionStatusChanged,
                MatchMakingEvent.LobbyScreenStatusChanged, MatchMakingEvent.NetworkSessionEnd, NetworkEvent.NetworkLobbyGameStarted);
        }

        [Fact]
        public void HostSendsRulesToAJoinerTakesItsReadyAndAvatarStartsTheGameAndExits()
        {
            using (NetworkTestHelper net = Helper())
            {
                IMatchMaking mm = net.MatchMaking;
                List<SignedInGamer> gamers = net.SignedIn();
                // As in the match-making tests: 4 players, host migration and join in progress
                // off, rules 7 and no session-property helper.
                mm.CreateSession(NetworkSessionType.SystemLink, gamers, 4, 0, false, false, 7, null);
                net.WaitFor<NetworkSessionCreateResultArgs>(MatchMakingEvent.NetworkSessionCreated);
                LocalNetworkGamer host = mm.LocalGamers[0];
                // The host's own LobbyPlayerJoined is awaited first, so the remote joins a lobby
                // already set up; the next test has the remote join earlier.
                net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.LobbyPlayerJoined, a => a.Gamer == host);
                Assert.IsType<LobbyLocalNetworkPlayer>(net.Players.FindPlayerByID(host.Id));

                // A join alone makes the host send the remote three packets: the rules, a
                // rules-ready naming the host's gamertag, and the host's avatar.
                NetworkGamer remote = mm.CurrentSession.SimulateRemoteGamerJoin("Remote1");
                Assert.Equal(7, net.WaitForPacket<NetworkDataRulesArgs>(remote, NetworkEvent.NetworkDataRulesEvent).Rules);
                Assert.Equal(host.Gamertag, net.WaitForPacket<NetworkPlayerRulesReadyArgs>(remote, NetworkEvent.NetworkPlayerRulesReady).GamerTag);
                Assert.Equal(gamers[0].Avatar.Description, net.WaitForPacket<NetworkPlayerAvatarArgs>(remote, NetworkEvent.NetworkPlayerAvatarReady).Data);
                ILobbyPlayer remotePlayer = Assert.IsType<LobbyRemoteNetworkPlayer>(net.Players.FindPlayerByID(remote.Id));
                // The remote's lobby player exists but is not data-ready until the remote's own
                // packets arrive.
                Assert.False(remotePlayer.IsDataReady);

                byte[] avatar = new byte[] { 1, 2, 3 };
                // Acting as the remote: its rules-ready carries its gamertag and a lobby-ready
                // flag of true, and its avatar carries a three-byte description.
                net.Send(remote, host, NetworkEvent.NetworkPlayerRulesReady, new NetworkPlayerRulesReadyArgs("Remote1", true));
                net.Send(remote, host, NetworkEvent.NetworkPlayerAvatarReady, new NetworkPlayerAvatarArgs(avatar));
                // Once LobbyPlayerJoined names the remote, its player is data-ready and, from the
                // flag it sent, lobby-ready.
                Assert.Equal("Remote1", net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.LobbyPlayerJoined, a => a.Gamer == remote).GamerTag);
                Assert.True(remotePlayer.IsDataReady);
                Assert.True(remotePlayer.IsLobbyReady);
                Assert.Same(remotePlayer, net.WaitFor<PlayerAvatarChangedEventArgs>(MatchMakingEvent.PlayerAvatarChanged, a => a.Player == remotePlayer).Player);
                Assert.Equal(avatar, ((ILivePlayer)remotePlayer).Avatar.Description);

                // The start context 5 reaches the remote unchanged in the start packet, and the
                // session switches to the game state.
                net.Events.PostEvent(MatchMakingEvent.LobbyShouldStartGame, this, new LobbyShouldStartGameEventArgs(5));
                Assert.Equal(5, net.WaitForPacket<NetworkLobbyGameStartedEventArgs>(remote, NetworkEvent.NetworkLobbyGameStarted).StartContext);
                net.WaitFor<NetworkSessionStatusChangedArgs>(MatchMakingEvent.NetworkSessionStatusChanged, a => a.Status == NetworkSessionStatusChangedArgs.SessionStatus.SessionStatusGame);

                // Exiting the lobby ends the session, empties the player container and clears the
                // rules.
                net.Events.PostEvent(MatchMakingEvent.RequestLobbyExit, this, null);
                net.WaitFor(MatchMakingEvent.NetworkSessionEnd);
                Assert.Equal(0, net.Players.Count);
                Assert.Null(mm.Rules);
                Assert.False(mm.IsSessionActive);
            }
        }

        [Fact]
        public void AGamerJoiningAsTheHostGetsItsOwnRulesLearnsOnceThatTheHostIsReady()
        {
            using (NetworkTestHelper net = Helper())
            {
                IMatchMaking mm = net.MatchMaking;
                mm.CreateSession(NetworkSessionType.SystemLink, net.SignedIn(), 4, 0, false, false, 7, null);
                net.WaitFor<NetworkSessionCreateResultArgs>(MatchMakingEvent.NetworkSessionCreated);
                // Its join is handled in the frame the host's own rules reach the host.
                NetworkGamer remote = mm.CurrentSession.SimulateRemoteGamerJoin("Remote1");

                // Despite that timing, the remote still gets the rules, a rules-ready and the
                // avatar.
                Assert.Equal(7, net.WaitForPacket<NetworkDataRulesArgs>(remote, NetworkEvent.NetworkDataRulesEvent).Rules);
                Assert.Equal(mm.LocalGamers[0].Gamertag, net.WaitForPacket<NetworkPlayerRulesReadyArgs>(remote, NetworkEvent.NetworkPlayerRulesReady).GamerTag);
                net.WaitForPacket<NetworkPlayerAvatarArgs>(remote, NetworkEvent.NetworkPlayerAvatarReady);
                // Five more frames give any repeat a chance to arrive; the count shows the host's
                // rules-ready went out once.
                _game.RunFrames(5);
                Assert.Equal(1, net.PacketCount(remote, NetworkEvent.NetworkPlayerRulesReady));
            }
        }

        [Fact]
        public void JoinerAdoptsTheHostsRulesReportsReadyAndLobbyScreenAndDropsAGamerThatLeft()
        {
            using (NetworkTestHelper net = Helper())
            {
                IMatchMaking mm = net.MatchMaking;
                List<SignedInGamer> gamers = net.SignedIn();
                // The remote session already has a host and a second gamer before the local one
                // joins, so three players are expected after the join.
                NetworkSession other = NetworkSession.SimulateRemoteSession(NetworkSessionType.Ranked, "RemoteHost", 4, null);
                NetworkGamer host = other.Host;
                NetworkGamer second = other.SimulateRemoteGamerJoin("Remote2");
                try
                {
                    // A search with no rules and no helper lists the remote session, and the first
                    // result is joined.
                    mm.SearchSession(NetworkSessionType.Ranked, gamers, null, null);
                    mm.JoinSession(net.WaitFor<NetworkSessionSearchResultArgs>(MatchMakingEvent.NetworkSessionSearch).Sessions[0]);
                    net.WaitFor<NetworkSessionJoinResultArgs>(MatchMakingEvent.NetworkSessionJoin);
                    LocalNetworkGamer local = mm.LocalGamers[0];
                    Assert.True(_game.RunUntil(() => net.Players.Count == 3));
                    ILobbyPlayer localPlayer = (ILobbyPlayer)net.Players.FindPlayerByID(local.Id);

                    // Acting as the host: sending rules 11 makes the joiner adopt them and answer
                    // with its rules-ready, not yet lobby-ready.
                    net.Send(host, local, NetworkEvent.NetworkDataRulesEvent, new NetworkDataRulesArgs(11));
                    NetworkPlayerRulesReadyArgs ready = net.WaitForPacket<NetworkPlayerRulesReadyArgs>(host, NetworkEvent.NetworkPlayerRulesReady);
                    Assert.Equal(11, mm.Rules);
                    Assert.Equal(local.Gamertag, ready.GamerTag);
                    Assert.False(ready.LobbyReady);
                    // The joiner also sends its avatar to the second remote gamer.
                    Assert.Equal(gamers[0].Avatar.Description, net.WaitForPacket<NetworkPlayerAvatarArgs>(second, NetworkEvent.NetworkPlayerAvatarReady).Data);
                    net.WaitFor<NetworkPlayerStatusChangedEventArgs>(MatchMakingEvent.LobbyPlayerJoined, a => a.Gamer == local);
                    Assert.True(localPlayer.IsDataReady);

                    // Posting LobbyScreenReady locally sends LobbyUIReady to the host, posts
                    // LobbyScreenStatusChanged and marks the local player lobby-ready.
                    net.Events.PostEvent(MatchMakingEvent.LobbyScreenReady, this, null);
                    net.WaitForPacket<EventComponentArgs>(host, NetworkEvent.LobbyUIReady);
                    net.WaitFor(MatchMakingEvent.LobbyScreenStatusChanged);
                    Assert.True(localPlayer.IsLobbyReady);
                    ILobbyPlayer hostPlayer = (ILobbyPlayer)net.Players.FindPlayerByID(host.Id);
                    // The host's LobbyUIReady, sent with null args, marks the host's player
                    // lobby-ready on this machine.
                    net.Send(host, local, NetworkEvent.LobbyUIReady, null);
                    Assert.True(_game.RunUntil(() => hostPlayer.IsLobbyReady));

                    // Only the host starts the game.
                    net.Events.PostEvent(MatchMakingEvent.LobbyShouldStartGame, this, new LobbyShouldStartGameEventArgs(null));
                    // Five frames are run before counting both the packets to the host and the
                    // local events.
                    _game.RunFrames(5);
                    Assert.Equal(0, net.PacketCount(host, NetworkEvent.NetworkLobbyGameStarted));
                    Assert.Equal(0, net.Count(NetworkEvent.NetworkLobbyGameStarted));

                    // A gamer leaving the remote session is dropped from the player container,
                    // which keeps the host and the local player.
                    other.SimulateRemoteGamerLeave(second);
                    Assert.True(_game.RunUntil(() => net.Players.FindPlayerByID(second.Id) == null));
                    Assert.Equal(2, net.Players.Count);
                }
                finally
                {
                    // The simulated remote session is disposed even if an assert fails, since the
                    // helper's Dispose only leaves it.
                    other.Dispose();
                }
            }
        }
    }
}
