/*
 * Drives accepted invites through the matchmaking component. Each test signs gamers in through
 * NetworkTestHelper, makes a remote session with SimulateRemoteSession and fires an accepted
 * invite for it. It then waits for the recorded matchmaking events and checks their arguments,
 * their counts and the component's resulting session and invite. Every remote session is disposed
 * in a finally block, so a failing assertion still releases it. The tests run in the "Game"
 * collection and share one GameFixture, so they run one after another against the same game.
 */
using System.Collections.Generic;
using Fensavex.Framework.Networking;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Invites accepted on the stand-in run through the matchmaking component with the game's
    /// InviteTracker answering each step.
    /// </summary>
    [Collection("Game")]
    public class InviteTests
    {
        /// <summary>
        /// The shared game; RunFrames and RunUntil advance it between the helper's waits.
        /// </summary>
        private readonly GameFixture _game;

        public InviteTests(GameFixture game)
        {
            _game = game;
        }

        private NetworkTestHelper Helper()
        {
            // A new helper for each test, told which events to record; these are the events the
            // tests later wait for or count.
            return new NetworkTestHelper(_game, MatchMakingEvent.InviteValidate, MatchMakingEvent.InviteAccepted, MatchMakingEvent.JoinInvite,
                MatchMakingEvent.NetworkSessionJoin, MatchMakingEvent.NetworkSessionEnd, MatchMakingEvent.NetworkSessionCreated);
        }

        [Fact]
        public void AcceptedInviteIsValidatedAcceptedAndJoined()
        {
            using (NetworkTestHelper net = Helper())
            {
                List<SignedInGamer> gamers = net.SignedIn();
                // The session has four slots, unlike the one-slot session in the last test, whose
                // invite cannot be joined.
                NetworkSession invited = NetworkSession.SimulateRemoteSession(NetworkSessionType.PlayerMatch, "Inviter", 4, null);
                try
                {
                    NetworkSession.SimulateInviteAccepted(gamers[0], invited);
                    // Read before waiting on any event. The accepted and join events below must
                    // carry this same context ID.
                    uint contextID = net.MatchMaking.Invite.ContextID;

                    // The four waits follow the invite through validation, acceptance, the join
                    // request and the join result.
                    Assert.Same(gamers[0], net.WaitFor<InviteValidateEventArgs>(MatchMakingEvent.InviteValidate).ValidateArgs.Gamer);
                    Assert.Equal(contextID, net.WaitFor<InviteAcceptedArgs>(MatchMakingEvent.InviteAccepted).ContextID);
                    Assert.Equal(contextID, net.WaitFor<JoinInviteEventArgs>(MatchMakingEvent.JoinInvite).ContextID);
                    Assert.Equal(NetworkSessionJoinResultArgs.JoinResults.JoinResultOK, net.WaitFor<NetworkSessionJoinResultArgs>(MatchMakingEvent.NetworkSessionJoin).JoinResult);
                    Assert.Same(invited, net.MatchMaking.CurrentSession);
                    Assert.Equal("Inviter", net.MatchMaking.Host.Gamertag);
                    // A gamer joining through an invite is expected to take a private slot.
                    Assert.True(net.MatchMaking.CurrentSession.LocalGamers[0].IsPrivateSlot);
                    // After the join completes, the component holds no invite.
                    Assert.Null(net.MatchMaking.Invite);
                }
                finally
                {
                    // Disposed in finally so the remote session is released even when an assertion
                    // fails.
                    invited.Dispose();
                }
            }
        }

        [Fact]
        public void InviteInASessionLeavesItAndANewerInviteReplacesTheEarlierOne()
        {
            using (NetworkTestHelper net = Helper())
            {
                List<SignedInGamer> gamers = net.SignedIn();
                // Hosts a session of its own first, so both invites arrive while a session is
                // active.
                net.MatchMaking.CreateSession(NetworkSessionType.PlayerMatch, gamers, 4, 0, false, false, null, null);
                net.WaitFor<NetworkSessionCreateResultArgs>(MatchMakingEvent.NetworkSessionCreated);
                NetworkSession own = net.MatchMaking.CurrentSession;
                NetworkSession first = NetworkSession.SimulateRemoteSession(NetworkSessionType.PlayerMatch, "First", 4, null);
                NetworkSession second = NetworkSession.SimulateRemoteSession(NetworkSessionType.PlayerMatch, "Second", 4, null);
                try
                {
                    NetworkSession.SimulateInviteAccepted(gamers[0], first);
                    // A second accept for the same gamer, made before any frame runs.
                    NetworkSession.SimulateInviteAccepted(gamers[0], second);

                    net.WaitFor<NetworkSessionJoinResultArgs>(MatchMakingEvent.NetworkSessionJoin);
                    // Ten more frames, so that a late join or end coming from the first invite
                    // would still show in the counts below.
                    _game.RunFrames(10);
                    // Both invites are validated, but only the newer one leads to a join request,
                    // a join and the end of the hosted session.
                    Assert.Equal(2, net.Count(MatchMakingEvent.InviteValidate));
                    Assert.Equal(1, net.Count(MatchMakingEvent.JoinInvite));
                    Assert.Equal(1, net.Count(MatchMakingEvent.NetworkSessionJoin));
                    Assert.Equal(1, net.Count(MatchMakingEvent.NetworkSessionEnd));
                    Assert.True(own.IsDisposed);
                    Assert.Same(second, net.MatchMaking.CurrentSession);
                    // No local gamer ever entered the first, replaced session.
                    Assert.Empty(first.LocalGamers);
                }
                finally
                {
                    first.Dispose();
                    second.Dispose();
                }
            }
        }

        [Fact]
        public void AJoinForAnInviteReplacedWhileInFlightLeavesTheSessionItJoined()
        {
            using (NetworkTestHelper net = Helper())
            {
                List<SignedInGamer> gamers = net.SignedIn();
                NetworkSession invited = NetworkSession.SimulateRemoteSession(NetworkSessionType.PlayerMatch, "Inviter", 4, null);
                try
                {
                    NetworkSession.SimulateInviteAccepted(gamers[0], invited);
                    // Starts the join for the current context before the second accept replaces
                    // that context.
                    net.MatchMaking.JoinInvited(net.MatchMaking.Invite.ContextID, gamers);
                    // Accepted again while the join is in flight: a new invite context replaces it.
                    NetworkSession.SimulateInviteAccepted(gamers[0], invited);

                    // The join of the replaced context still completes. The component then leaves
                    // the session it joined, which ends disposed, with no session active.
                    net.WaitFor(MatchMakingEvent.NetworkSessionJoin);
                    Assert.True(invited.IsDisposed);
                    Assert.False(net.MatchMaking.IsSessionActive);
                    // The replacing invite must also clear within the limit of 120.
                    Assert.True(_game.RunUntil(() => net.MatchMaking.Invite == null, 120));
                }
                finally
                {
                    invited.Dispose();
                }
            }
        }

        [Fact]
        public void InviteToASessionThatCannotBeJoinedReportsErrorAndEnds()
        {
            using (NetworkTestHelper net = Helper())
            {
                List<SignedInGamer> gamers = net.SignedIn();
                // A session sized for one gamer; the test expects the invite's join to fail with
                // JoinResultError.
                NetworkSession invited = NetworkSession.SimulateRemoteSession(NetworkSessionType.PlayerMatch, "Inviter", 1, null);
                try
                {
                    NetworkSession.SimulateInviteAccepted(gamers[0], invited);
                    Assert.Equal(NetworkSessionJoinResultArgs.JoinResults.JoinResultError, net.WaitFor<NetworkSessionJoinResultArgs>(MatchMakingEvent.NetworkSessionJoin).JoinResult);
                    // After the failed join, no session is active and the invite is cleared.
                    Assert.False(net.MatchMaking.IsSessionActive);
                    Assert.Null(net.MatchMaking.Invite);
                }
                finally
                {
                    invited.Dispose();
                }
            }
        }
    }
}
