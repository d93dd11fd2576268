/*
 * Opens intro.xml and checks that the scene's behavior plays a scale intro, from half size up to
 * full size, when the scene is initialized, and that its button's ActualScale follows the scene's
 * Scale. Only a Container_Initialize event aimed at the scene itself replays the intro. Each test
 * returns to the main menu in finally.
 */
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class SceneIntroTests
    {
        private const string IntroFile = "intro.xml";
        private readonly GameFixture _game;

        public SceneIntroTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// The scene's timeline scales it from a half to full size from its first frame.
        /// </summary>
        [Fact]
        public void SceneBehaviorPlaysTheIntroWhenTheSceneIsInitialized()
        {
            try
            {
                UIScene scene = SceneSteps.Open(_game, IntroFile, false);
                // A scale strictly between half and full shows the intro is animating, not jumping
                // to its end.
                Assert.True(_game.RunUntil(() => scene.Scale.X > 0.5f && scene.Scale.X < 1.0f));
                Assert.True(_game.RunUntil(() => scene.Scale == Vector2.One));
                // The button's ActualScale equals the scene's final Scale.
                Assert.Equal(scene.Scale, ((UIContainer)scene.FindChildByName("OkButton")).ActualScale);
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void OnlyTheInitializedContainerPlaysItsIntro()
        {
            try
            {
                UIScene scene = SceneSteps.Open(_game, IntroFile, false);
                Assert.True(_game.RunUntil(() => scene.Scale.X < 1.0f));
                Assert.True(_game.RunUntil(() => scene.Scale == Vector2.One));

                IEventService events = _game.Service<IEventService>();
                // Initializing a child must not replay the scene's intro, so after five frames the
                // scale is still one.
                events.PostEvent(UILibEvents.Container_Initialize, null, new UITargetEventArgs(scene.FindChildByName("OkButton")));
                _game.RunFrames(5);
                Assert.Equal(Vector2.One, scene.Scale);

                // Aiming the same event at the scene makes the scale drop below one again.
                events.PostEvent(UILibEvents.Container_Initialize, null, new UITargetEventArgs(scene));
                Assert.True(_game.RunUntil(() => scene.Scale.X < 1.0f));
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }
    }
}
