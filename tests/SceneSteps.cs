using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Steps of the UI tests in the running program: open a scene file through the real scene
    /// manager, press keys as input events, and go back to the main menu the start left on top.
    /// </summary>
    public static class SceneSteps
    {
        public static UIScene Open(GameFixture game, string path, bool stayVisible = false, object initParams = null)
        {
            ISceneManager scenes = game.Service<ISceneManager>();
            ReturnToMainMenu(game);
            game.Service<IEventService>().PostEvent(UILibEvents.Scene_NavigateForward, null,
                new SceneNavigateForwardEventArgs(path, stayVisible, initParams));
            Assert.True(game.RunUntil(() => scenes.GetSceneCount() == 2 && !scenes.TransitionPending && scenes.GetActiveScene().Focused));
            return scenes.GetActiveScene();
        }

        public static void Press(GameFixture game, InputActionID action)
        {
            game.Service<IEventService>().PostEvent(InputEvent.Keyboard_ButtonPressed, null,
                new InputDeviceEventArgs(PlayerIndex.One, action));
            game.RunFrames(3);
        }

        /// <summary>
        /// Back to the main menu, alone on the stack and focused, as the start left it.
        /// </summary>
        public static void ReturnToMainMenu(GameFixture game)
        {
            ISceneManager scenes = game.Service<ISceneManager>();
            Assert.True(game.RunUntil(() => !scenes.TransitionPending && scenes.GetSceneCount() > 0));
            if (scenes.GetSceneCount() > 1)
            {
                game.Service<IEventService>().PostEvent(UILibEvents.Scene_NavigateBackward, null,
                    new SceneNavigateBackEventArgs(scenes.GetSceneByIndex(0).ControlHandle, true));
            }
            Assert.True(game.RunUntil(() => scenes.GetSceneCount() == 1 && !scenes.TransitionPending && scenes.GetActiveScene().Focused));
            Assert.Equal("MainMenu", scenes.GetActiveScene().Name);
        }
    }
}
