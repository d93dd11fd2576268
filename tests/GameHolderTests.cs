/*
 * Drives the game holder service only through events. Each request is posted, frames are run until
 * the matching response arrives, and the Result of that response is returned. One test takes a
 * game loaded from the test scheme through create, init, freeze, unfreeze, terminate and release.
 * The other shows that every request except create is answered false while no game is held. Both
 * tests subscribe to all six responses first, and in finally they release any held game and
 * unsubscribe, so the shared fixture holds no game for the next test.
 */
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Fensavex.Framework.GameLogic;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class GameHolderTests
    {
        /// <summary>
        /// Every response the holder can post is listened to, so an unexpected extra answer makes
        /// Assert.Single in Request fail.
        /// </summary>
        private static readonly EventID[] Responses =
        {
            GameHolderEvent.GameCreated, GameHolderEvent.GameInitialized, GameHolderEvent.GameFreezed,
            GameHolderEvent.GameUnFreezed, GameHolderEvent.GameTerminated, GameHolderEvent.GameReleased
        };

        private readonly GameFixture _game;
        private readonly IEventService _events;
        private readonly IGameHolderService _holder;
        /// <summary>
        /// Filled by the subscriptions and cleared before each request.
        /// </summary>
        private readonly List<KeyValuePair<EventID, bool>> _answers = new List<KeyValuePair<EventID, bool>>();

        public GameHolderTests(GameFixture game)
        {
            _game = game;
            _events = game.Service<IEventService>();
            _holder = game.Service<IGameHolderService>();
        }

        /// <summary>
        /// Posts the request as the program's code does and runs frames until the holder answers;
        /// returns the answer's result.
        /// </summary>
        private bool Request(EventID request, EventComponentArgs args, EventID response)
        {
            _answers.Clear();
            _events.PostEvent(request, this, args);
            // The answer may take some frames; if none has come within ten, the request fails.
            Assert.True(_game.RunUntil(() => _answers.Count > 0, 10));
            Assert.Single(_answers);
            // Assert.Same compares the EventID instances, so the answer must be the exact
            // GameHolderEvent field expected for this request.
            Assert.Same(response, _answers[0].Key);
            return _answers[0].Value;
        }

        private void Subscribe()
        {
            foreach (EventID id in Responses)
            {
                _events.Subscribe(id, this, delegate(EventID eventID, object sender, EventComponentArgs args)
                {
                    _answers.Add(new KeyValuePair<EventID, bool>(eventID, ((GameHolderResponseArgs)args).Result));
                });
            }
        }

        private void Unsubscribe()
        {
            // A test that failed midway may leave a game frozen or held. Unfreezing and releasing
            // it here keeps RequestsWithoutAGameAnswerFalse, which asserts no game is held, from
            // failing because of it.
            if (_holder.IsFreezed || _holder.FensavexGame != null)
            {
                _events.PostEvent(GameHolderEvent.UnFreezeGame, this, new GameHolderFreezeGameArgs());
                _events.PostEvent(GameHolderEvent.ReleaseGame, this, null);
                // One frame lets the holder handle both requests before this object unsubscribes.
                _game.RunFrames(1);
            }
            _events.UnsubscribeAll(this);
            _game.RunFrames(1);
        }

        [Fact]
        public void HolderCreatesInitialisesFreezesUnfreezesTerminatesAndReleasesGameFromScheme()
        {
            Subscribe();
            try
            {
                // testgame.xml names SchemeTestGame and SchemeTestLogic, so the held game and its
                // logic can be cast to them below.
                Assert.True(Request(GameHolderEvent.CreateGame, new GameHolderCreateGameArgs("data\\rules\\testgame.xml"), GameHolderEvent.GameCreated));
                SchemeTestGame game = Assert.IsType<SchemeTestGame>(_holder.FensavexGame);
                SchemeTestLogic logic = (SchemeTestLogic)game.GameLogic;

                Assert.True(Request(GameHolderEvent.InitGame, new GameHolderInitGameArgs("go"), GameHolderEvent.GameInitialized));
                // The state machine leaves Wait for Play only once initialising with "go" makes
                // the Ready condition true, and that move takes frames.
                _game.RunFrames(3);
                Assert.Same(game.FSM.GetNode("Play"), game.FSM.ActiveNode);

                Assert.True(Request(GameHolderEvent.FreezeGame, new GameHolderFreezeGameArgs(), GameHolderEvent.GameFreezed));
                Assert.True(_holder.IsFreezed);
                // Freezing is passed on to the game once, so its counter is exactly 1.
                Assert.Equal(1, game.Freezes);
                int updates = logic.Updates;
                _game.RunFrames(3);
                // Frames keep running while the game is frozen, but the logic's update count must
                // not change.
                Assert.Equal(updates, logic.Updates);

                Assert.True(Request(GameHolderEvent.UnFreezeGame, new GameHolderFreezeGameArgs(), GameHolderEvent.GameUnFreezed));
                Assert.False(_holder.IsFreezed);
                Assert.Equal(1, game.UnFreezes);
                _game.RunFrames(2);
                // After unfreezing, the two frames must have updated the logic again.
                Assert.True(logic.Updates > updates);

                // true is the force flag, which SchemeTestGame stores in Terminated.
                Assert.True(Request(GameHolderEvent.TerminateGame, new GameHolderTerminateGameArgs(true), GameHolderEvent.GameTerminated));
                Assert.True(game.Terminated);
                Assert.True(Request(GameHolderEvent.ReleaseGame, null, GameHolderEvent.GameReleased));
                // Releasing leaves the holder with no game, which the other test relies on.
                Assert.Null(_holder.FensavexGame);
            }
            finally
            {
                Unsubscribe();
            }
        }

        [Fact]
        public void RequestsWithoutAGameAnswerFalse()
        {
            // This needs the previous test's cleanup to have left no game held.
            Assert.Null(_holder.FensavexGame);
            Subscribe();
            try
            {
                Assert.False(Request(GameHolderEvent.InitGame, new GameHolderInitGameArgs("go"), GameHolderEvent.GameInitialized));
                Assert.False(Request(GameHolderEvent.FreezeGame, new GameHolderFreezeGameArgs(), GameHolderEvent.GameFreezed));
                Assert.False(Request(GameHolderEvent.UnFreezeGame, new GameHolderFreezeGameArgs(), GameHolderEvent.GameUnFreezed));
                Assert.False(_holder.IsFreezed);
                // Terminate also answers false without a game, whatever the force flag is.
                Assert.False(Request(GameHolderEvent.TerminateGame, new GameHolderTerminateGameArgs(false), GameHolderEvent.GameTerminated));
                Assert.False(Request(GameHolderEvent.ReleaseGame, null, GameHolderEvent.GameReleased));
            }
            finally
            {
                Unsubscribe();
            }
        }
    }
}
