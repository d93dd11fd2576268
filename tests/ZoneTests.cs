/*
 * Checks how the program reacts when a gamer signs out or changes online status, depending on the
 * current GameZone. StartPlaying opens a scene, posts CreateGame for heldgame.xml and creates a
 * local session for player one. It waits until the session is active, a player has been added and
 * HeldGame is held. AssertReset waits for a single new, focused main menu and checks one forced
 * termination and no session. Restore undoes all of this in each finally, including the zone and
 * player state held by the static GameZoneHelper.ZoneInfo.
 */
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.GameLogic;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Players;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class ZoneTests
    {
        private readonly GameFixture _game;

        public ZoneTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// The game the game holder is given from data\rules\heldgame.xml.
        /// </summary>
        public class HeldGame : IFensavexGame
        {
            /// <summary>
            /// Static and shared by every instance; StartPlaying clears it, and each Terminate
            /// appends its force flag.
            /// </summary>
            public static readonly List<bool> Terminations = new List<bool>();

            public bool Initialize(object context) { return true; }
            public void Update() { }
            public void Freeze() { }
            public void UnFreeze() { }

            public void Terminate(bool force)
            {
                Terminations.Add(force);
            }
        }

        private SignedInGamer Gamer(PlayerIndex index)
        {
            GamerData data = _game.Service<IGamerContainer>().GetSignedInGamer(index);
            // An empty slot yields null, which the wait loops use to tell signed in from signed
            // out.
            return data.IsEmpty ? null : (SignedInGamer)data.Gamer;
        }

        /// <summary>
        /// A test scene over the main menu, a held game and a session of the first gamer, who is in
        /// the session's lobby.
        /// </summary>
        private UIScene StartPlaying()
        {
            UIScene scene = SceneSteps.Open(_game, "intro.xml", false);
            HeldGame.Terminations.Clear();
            _game.Service<IEventService>().PostEvent(GameHolderEvent.CreateGame, null, new GameHolderCreateGameArgs("data\\rules\\heldgame.xml"));
            IMatchMaking matchMaking = _game.Service<IMatchMaking>();
            matchMaking.CreateSession(NetworkSessionType.Local, new List<SignedInGamer> { Gamer(PlayerIndex.One) },
                4, 0, false, false, null, null);
            IPlayerContainer players = _game.Service<IPlayerContainer>();
            // The count is taken before the session starts, so the wait needs one more player than
            // were already there.
            int count = players.Count;
            Assert.True(_game.RunUntil(() => matchMaking.IsSessionActive && players.Count > count
                && _game.Service<IGameHolderService>().FensavexGame is HeldGame));
            return scene;
        }

        /// <summary>
        /// Asserts the reset: game ended, session left, the stack cleared to a new main menu.
        /// </summary>
        private void AssertReset(UIScene oldMainMenu)
        {
            ISceneManager scenes = _game.Service<ISceneManager>();
            // Comparing with the old main menu demands a freshly created one, not the old bottom
            // scene left alone on the stack.
            Assert.True(_game.RunUntil(() => scenes.GetSceneCount() == 1 && scenes.GetActiveScene() != oldMainMenu
                && !scenes.TransitionPending && scenes.GetActiveScene().Focused));
            Assert.Equal("MainMenu", scenes.GetActiveScene().Name);
            // Exactly one termination, and it must be forced.
            Assert.Equal(new List<bool> { true }, HeldGame.Terminations);
            Assert.False(_game.Service<IMatchMaking>().IsSessionActive);
        }

        private void Restore(GameZone zone)
        {
            // Runs in finally, so later tests sharing the "Game" collection start with no held
            // game, no session, no players, the saved zone and the main menu.
            _game.Service<IEventService>().PostEvent(GameHolderEvent.ReleaseGame, null, null);
            _game.Service<IMatchMaking>().LeaveSession();
            _game.RunFrames(5);
            _game.Service<IPlayerContainer>().RemoveAll();
            GameZoneHelper.ZoneInfo.SetZone(zone);
            GameZoneHelper.ZoneInfo.ResetPlayerState();
            Assert.True(_game.RunUntil(() => _game.Service<IGameHolderService>().FensavexGame == null));
            SceneSteps.BackToMainMenu(_game);
        }

        [Fact]
        public void SignOutInTheMainMenuZoneEndsGameAndSessionAndOpensTheSignoutPath()
        {
            GameZone zone = GameZoneHelper.ZoneInfo.Zone;
            ISceneManager scenes = _game.Service<ISceneManager>();
            try
            {
                GameZoneHelper.ZoneInfo.SetZone(GameZone.MainMenu);
                GamerServicesComponent.SimulateSignIn(PlayerIndex.Two, "ZoneTester");
                Assert.True(_game.RunUntil(() => Gamer(PlayerIndex.Two) != null));
                StartPlaying();
                // Index 0 is the bottom of the stack, the main menu under the test scene.
                UIScene mainMenu = scenes.GetSceneByIndex(0);

                // Player two is signed in but not in the session; in the main menu zone its
                // sign-out still resets everything.
                GamerServicesComponent.SimulateSignOut(PlayerIndex.Two);
                AssertReset(mainMenu);
            }
            finally
            {
                Restore(zone);
            }
        }

        [Fact]
        public void SignOutOfAnInactiveGamerInMultiplayerKeepsPlaying()
        {
            GameZone zone = GameZoneHelper.ZoneInfo.Zone;
            ISceneManager scenes = _game.Service<ISceneManager>();
            try
            {
                GameZoneHelper.ZoneInfo.SetZone(GameZone.Multiplayer);
                GamerServicesComponent.SimulateSignIn(PlayerIndex.Two, "ZoneTester");
                Assert.True(_game.RunUntil(() => Gamer(PlayerIndex.Two) != null));
                UIScene scene = StartPlaying();

                GamerServicesComponent.SimulateSignOut(PlayerIndex.Two);
                Assert.True(_game.RunUntil(() => Gamer(PlayerIndex.Two) == null));
                // Ten frames give a reset time to start; the scene, the held game and the session
                // must all survive it.
                _game.RunFrames(10);
                Assert.Same(scene, scenes.GetActiveScene());
                Assert.Empty(HeldGame.Terminations);
                Assert.True(_game.Service<IMatchMaking>().IsSessionActive);
            }
            finally
            {
                Restore(zone);
            }
        }

        /// <summary>
        /// The stand-in has no LIVE, so no gamer is ever signed in to it and none can lose it: the
        /// test posts the gamer container's online change itself.
        /// </summary>
        [Fact]
        public void LossOfLiveOfAnActiveGamerResetsOnlyInMultiplayer()
        {
            GameZone zone = GameZoneHelper.ZoneInfo.Zone;
            ISceneManager scenes = _game.Service<ISceneManager>();
            IEventService events = _game.Service<IEventService>();
            try
            {
                GameZoneHelper.ZoneInfo.SetZone(GameZone.MainMenu);
                // Marks player one as active, which the multiplayer case needs in order to reset.
                GameZoneHelper.ZoneInfo.SetPlayerState(PlayerIndex.One, true);
                UIScene scene = StartPlaying();
                UIScene mainMenu = scenes.GetSceneByIndex(0);

                // In the main menu zone this change leaves the test scene on top.
                events.PostEvent(GamerEvent.GamerOnlineStatusChanged, null, new OnlineStatusChangedEventArgs(Gamer(PlayerIndex.One), true));
                _game.RunFrames(10);
                Assert.Same(scene, scenes.GetActiveScene());

                GameZoneHelper.ZoneInfo.SetZone(GameZone.Multiplayer);
                // The same event after switching to the multiplayer zone does reset.
                events.PostEvent(GamerEvent.GamerOnlineStatusChanged, null, new OnlineStatusChangedEventArgs(Gamer(PlayerIndex.One), true));
                AssertReset(mainMenu);
            }
            finally
            {
                Restore(zone);
            }
        }
    }
}
