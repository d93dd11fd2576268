/*
 * Checks the gamer container against simulated sign-ins on the shared game. The constructor
 * subscribes to the four gamer events and records each one as a short string, such as "in Dealer3"
 * or "online Player1 was True", so tests can compare the exact order of events. Dispose signs
 * player three out, unsubscribes and runs frames, so the next test starts with that slot empty and
 * with no listener left over.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class GamerContainerTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly List<string> _events = new List<string>();

        public GamerContainerTests(GameFixture game)
        {
            _game = game;
            IEventService events = _game.Service<IEventService>();
            events.Subscribe(GamerEvent.GamerSignedIn, this, delegate(EventID id, object sender, EventComponentArgs args)
                { _events.Add("in " + ((SignInChangedEventArgs)args).Gamer.Gamertag); });
            events.Subscribe(GamerEvent.GamerSignedOut, this, delegate(EventID id, object sender, EventComponentArgs args)
                { _events.Add("out " + ((SignInChangedEventArgs)args).Gamer.Gamertag); });
            events.Subscribe(GamerEvent.GamerProfileReady, this, delegate(EventID id, object sender, EventComponentArgs args)
                { _events.Add("profile " + ((ProfileChangedEventArgs)args).Gamer.Gamertag); });
            events.Subscribe(GamerEvent.GamerOnlineStatusChanged, this, delegate(EventID id, object sender, EventComponentArgs args)
                { OnlineStatusChangedEventArgs online = (OnlineStatusChangedEventArgs)args; _events.Add("online " + online.Gamer.Gamertag + " was " + online.PreviousStatus); });
            _game.RunFrames(1);
        }

        public void Dispose()
        {
            // Player three is the slot every test here signs in, so it is cleared even when a test
            // fails before its own sign-out.
            GamerServicesComponent.SimulateSignOut(PlayerIndex.Three);
            _game.Service<IEventService>().UnsubscribeAll(this);
            _game.RunFrames(2);
        }

        [Fact]
        public void SignedInGamersAreFoundByIndexAndGamertagWithTheirProfiles()
        {
            IGamerContainer gamers = _game.Service<IGamerContainer>();
            // Player one is signed in from the start, but its profile may take frames to become
            // ready, up to the default 600.
            Assert.True(_game.RunUntil(() => gamers.GetSignedInGamer(PlayerIndex.One).IsProfileReady));
            string startTag = Environment.GetEnvironmentVariable("FENSAVEX_GAMERTAG");
            Gamer first = gamers.GetSignedInGamer(PlayerIndex.One).Gamer;
            // The starting gamertag is FENSAVEX_GAMERTAG, trimmed, when that is set and not blank;
            // otherwise it is "Player1".
            Assert.Equal(string.IsNullOrWhiteSpace(startTag) ? "Player1" : startTag.Trim(), first.Gamertag);
            Assert.Same(first, gamers.GetSignedInGamer(first.Gamertag).Gamer);
            // The count is taken before the sign-in, so the checks below hold however many gamers
            // are already signed in.
            int count = gamers.GetSignedInGamerCount();

            GamerServicesComponent.SimulateSignIn(PlayerIndex.Three, "Dealer3");
            Assert.True(_game.RunUntil(() => _events.Contains("profile Dealer3"), 10));
            // The sign-in event comes before the profile-ready event, and no other gamer event is
            // posted in between.
            Assert.Equal(new string[] { "in Dealer3", "profile Dealer3" }, _events);
            Assert.True(gamers.IsSignedInGamer(PlayerIndex.Three));
            Assert.Equal(PlayerIndex.Three, ((SignedInGamer)gamers.GetSignedInGamer("Dealer3").Gamer).PlayerIndex);
            Assert.NotNull(gamers.GetSignedInGamer(PlayerIndex.Three).Profile);
            Assert.Equal(count + 1, gamers.GetSignedInGamerCount());

            GamerServicesComponent.SimulateSignOut(PlayerIndex.Three);
            Assert.True(_game.RunUntil(() => _events.Contains("out Dealer3"), 10));
            Assert.False(gamers.IsSignedInGamer("Dealer3"));
            // After sign-out the slot still gives an entry, but it is empty and its profile is not
            // ready.
            Assert.True(gamers.GetSignedInGamer(PlayerIndex.Three).IsEmpty);
            Assert.False(gamers.GetSignedInGamer(PlayerIndex.Three).IsProfileReady);
            Assert.Equal(count, gamers.GetSignedInGamerCount());
        }

        [Fact]
        public void AProfileAskedForAGamerWhoSignedOutIsNotReported()
        {
            IGamerContainer gamers = _game.Service<IGamerContainer>();
            GamerServicesComponent.SimulateSignIn(PlayerIndex.Three, "Dealer3");
            GamerServicesComponent.SimulateSignOut(PlayerIndex.Three);
            // The gamer signs in and out before any frame runs, so the profile asked for at
            // sign-in is never posted, while both the in and out events are.
            _game.RunFrames(5);

            Assert.Equal(new string[] { "in Dealer3", "out Dealer3" }, _events);
            Assert.True(gamers.GetSignedInGamer(PlayerIndex.Three).IsEmpty);
        }

        [Fact]
        public void AGamerWhoseLiveStateDiffersFromTheStoredOneIsPostedOnce()
        {
            // The stand-in's profiles are never on LIVE; a stored "online" is what a profile that
            // just dropped off LIVE leaves behind.
            GamerData first = _game.Service<IGamerContainer>().GetSignedInGamer(PlayerIndex.One);
            // Setting the stored flag to true while the live state is offline creates the
            // difference. Four frames later exactly one change has been posted, carrying the old
            // value True, and the stored flag is false again.
            first.IsOnline = true;
            _game.RunFrames(4);

            Assert.Equal(new string[] { "online " + first.Gamer.Gamertag + " was True" }, _events);
            Assert.False(first.IsOnline);
        }
    }
}
