/*
 * Tests the messaging service in a hosted SystemLink session with one simulated remote gamer.
 * NetworkTestHelper records the local events it was told to watch and the packets sent to the
 * remote gamer, and it can send packets from that gamer. The first test follows a message to a
 * local player, an unlisted event to a remote player, a listed event that goes out as a packet, an
 * incoming packet, and a filter that refuses it. The second test checks that a message the
 * serializer cannot write is lost, while a later message still arrives intact.
 */
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Players;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Messages between players: local ones posted here, the listed ones to other machines as
    /// packets through the transport, the test playing the other machine.
    /// </summary>
    [Collection("Game")]
    public class MessagingTests
    {
        private readonly GameFixture _game;

        public MessagingTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Records every packet it is asked about and the last receiver and sender, and returns
        /// false each time, so no filtered message should be posted.
        /// </summary>
        private class RefusingFilter : IMessageFilter
        {
            public readonly List<NetworkEventPacket> Asked = new List<NetworkEventPacket>();
            public IPlayer To;
            public IPlayer From;

            public bool IsValidMessage(LocalNetworkPlayer to, IPlayer from, NetworkEventPacket data)
            {
                Asked.Add(data);
                To = to;
                From = from;
                return false;
            }
        }

        /// <summary>
        /// A hosted session with one gamer of another machine, its lobby traffic settled.
        /// </summary>
        private NetworkGamer HostWithRemote(NetworkTestHelper net)
        {
            // Hosts a session for the signed-in gamer and blocks until the session-created event
            // arrives.
            net.MatchMaking.CreateSession(NetworkSessionType.SystemLink, net.SignedIn(), 4, 0, false, false, 1, null);
            net.WaitFor<NetworkSessionCreateResultArgs>(MatchMakingEvent.NetworkSessionCreated);
            NetworkGamer remote = net.MatchMaking.CurrentSession.SimulateRemoteGamerJoin("Remote1");
            // The rules packet sent to the newcomer shows the host has handled the join. The extra
            // frames and Clear then empty the recorded events and packets, so later counts start
            // at zero.
            net.WaitForPacket<NetworkDataRulesArgs>(remote, NetworkEvent.NetworkDataRulesEvent);
            _game.RunFrames(5);
            net.Clear();
            return remote;
        }

        [Fact]
        public void LocalMessagesArePostedListedOnesTravelAsPacketsAndArrivingPacketsPassTheFilter()
        {
            // The helper records only these event ids; WaitFor and Count see nothing else.
            using (NetworkTestHelper net = new NetworkTestHelper(_game, MatchMakingEvent.NetworkSessionCreated, NetworkEvent.NetworkPlayerAvatarReady, MatchMakingEvent.JoinInviteReady))
            {
                NetworkGamer remote = HostWithRemote(net);
                LocalNetworkGamer host = net.MatchMaking.LocalGamers[0];
                IPlayer hostPlayer = net.Players.FindPlayerByID(host.Id);
                IPlayer remotePlayer = net.Players.FindPlayerByID(remote.Id);
                IMessagingService messaging = _game.Service<IMessagingService>();

                NetworkPlayerAvatarArgs toLocal = new NetworkPlayerAvatarArgs(new byte[] { 1 });
                // The receiver is local, so the message is posted as a local event, and its args
                // arrive as the very same object, without serialization.
                messaging.PostMessage(remotePlayer, hostPlayer, NetworkEvent.NetworkPlayerAvatarReady, toLocal);
                NetworkMessageEventArgs local = net.WaitFor<NetworkMessageEventArgs>(NetworkEvent.NetworkPlayerAvatarReady);
                Assert.Same(hostPlayer, local.To);
                Assert.Same(remotePlayer, local.From);
                Assert.Same(toLocal, local.Args);

                // Not in the list: posted here although the receiver is on another machine.
                messaging.PostMessage(hostPlayer, remotePlayer, MatchMakingEvent.JoinInviteReady, null);
                Assert.Same(remotePlayer, net.WaitFor<NetworkMessageEventArgs>(MatchMakingEvent.JoinInviteReady).To);

                // Avatar data to the remote gamer leaves as a packet, and its bytes are expected
                // to come out unchanged on the other side.
                messaging.PostMessage(hostPlayer, remotePlayer, NetworkEvent.NetworkPlayerAvatarReady, new NetworkPlayerAvatarArgs(new byte[] { 2, 3 }));
                Assert.Equal(new byte[] { 2, 3 }, net.WaitForPacket<NetworkPlayerAvatarArgs>(remote, NetworkEvent.NetworkPlayerAvatarReady).Data);
                // The JoinInviteReady message before it produced no packet.
                Assert.Equal(0, net.PacketCount(remote, MatchMakingEvent.JoinInviteReady));
                // The one avatar event is the local one from earlier, because nothing was cleared
                // in between; sending a packet did not also post the event here.
                Assert.Equal(1, net.Count(NetworkEvent.NetworkPlayerAvatarReady));

                net.Clear();
                // The helper plays the remote machine sending to the host. The predicate picks the
                // event whose sender is the remote player.
                net.Send(remote, host, NetworkEvent.NetworkPlayerAvatarReady, new NetworkPlayerAvatarArgs(new byte[] { 4 }));
                NetworkMessageEventArgs arrived = net.WaitFor<NetworkMessageEventArgs>(NetworkEvent.NetworkPlayerAvatarReady, a => a.From == remotePlayer);
                Assert.Same(hostPlayer, arrived.To);
                Assert.Equal(new byte[] { 4 }, ((NetworkPlayerAvatarArgs)arrived.Args).Data);

                IMessagingServiceConfiguration configuration = _game.Service<IMessagingServiceConfiguration>();
                RefusingFilter filter = new RefusingFilter();
                // The filter is reset to null in finally so that later tests receive packets
                // again.
                configuration.Filter = filter;
                try
                {
                    net.Clear();
                    net.Send(remote, host, NetworkEvent.NetworkPlayerAvatarReady, new NetworkPlayerAvatarArgs(new byte[] { 5 }));
                    // Once the filter has been asked, three more frames give a wrongly posted
                    // event time to appear before the count of zero is checked.
                    Assert.True(_game.RunUntil(() => filter.Asked.Count > 0));
                    _game.RunFrames(3);
                    Assert.Equal(NetworkEvent.NetworkPlayerAvatarReady, Assert.Single(filter.Asked).ID);
                    Assert.Same(hostPlayer, filter.To);
                    Assert.Same(remotePlayer, filter.From);
                    Assert.Equal(0, net.Count(NetworkEvent.NetworkPlayerAvatarReady));
                }
                finally
                {
                    configuration.Filter = null;
                }
            }
        }

        [Fact]
        public void AMessageThatCannotBeSerializedIsDroppedAndTheNextPacketArrivesWhole()
        {
            using (NetworkTestHelper net = new NetworkTestHelper(_game, MatchMakingEvent.NetworkSessionCreated))
            {
                NetworkGamer remote = HostWithRemote(net);
                IPlayer hostPlayer = net.Players.FindPlayerByID(net.MatchMaking.LocalGamers[0].Id);
                IPlayer remotePlayer = net.Players.FindPlayerByID(remote.Id);
                IMessagingService messaging = _game.Service<IMessagingService>();

                // Rules of a type the serializer does not know, after one it does.
                messaging.PostMessage(hostPlayer, remotePlayer, NetworkEvent.NetworkPlayerAvatarReady, new NetworkPlayerAvatarArgs(new byte[] { 9 }));
                messaging.PostMessage(hostPlayer, remotePlayer, NetworkEvent.NetworkDataRulesEvent, new NetworkDataRulesArgs(new object()));
                // The frames place the next message in a later send than the failing one.
                _game.RunFrames(3);
                messaging.PostMessage(hostPlayer, remotePlayer, NetworkEvent.NetworkDataRulesEvent, new NetworkDataRulesArgs(2));

                // The rules value 2 arrives intact after the failed send.
                Assert.Equal(2, net.WaitForPacket<NetworkDataRulesArgs>(remote, NetworkEvent.NetworkDataRulesEvent).Rules);
                // The avatar message posted in the same frame as the unserializable one is
                // expected to be lost as well.
                Assert.Equal(0, net.PacketCount(remote, NetworkEvent.NetworkPlayerAvatarReady));
            }
        }
    }
}
