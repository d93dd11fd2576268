/*
 * Drives the running game's scene manager from xUnit tests and checks the scene stack that
 * results. SceneSteps holds the shared steps: wait until the top scene is focused with no
 * transition pending, post a navigation or input event, then run frames until the stack settles.
 * Classes in the "Game" collection get one GameFixture, so the game and its stack carry over
 * between tests. Each constructor therefore waits for an idle stack, and each Dispose unsubscribes
 * its handlers and goes back to a lone bottom scene, so the next test starts from the same state.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Steps on the started game's scene stack for the UI tests: scene files of the tests
    /// (data/ui/testscenes/) opened through the navigation events, input posted as the input service posts
    /// it, and the way back to the main menu the start left on top.
    /// </summary>
    internal static class SceneSteps
    {
        public const string Folder = "data\\ui\\testscenes\\";

        public static void Post(EventID eventID, EventComponentArgs args)
        {
            // The sender is always null here. Callers run frames after posting before they check
            // any effect.
            GameServices<IEventService>.GetService().PostEvent(eventID, null, args);
        }

        /// <summary>
        /// A scene is on top, focused, with no transition running.
        /// </summary>
        public static bool Idle(ISceneManager scenes)
        {
            UIScene active = scenes.GetActiveScene();
            // The null check comes first because the stack can be empty, as after ClearAll. Focus
            // and the transition flag are both needed so a scene still fading in does not count as
            // settled.
            return active != null && active.Focused && !scenes.TransitionPending;
        }

        public static UIScene Open(GameFixture game, string file, bool stayVisible)
        {
            ISceneManager scenes = game.Service<ISceneManager>();
            // Waiting first makes sure that from is the scene the new one will cover, not one that
            // is still arriving.
            Assert.True(game.RunUntil(() => Idle(scenes)));
            UIScene from = scenes.GetActiveScene();
            Post(UILibEvents.Scene_NavigateForward, new SceneNavigateForwardEventArgs(Folder + file, stayVisible, null));
            // A changed top scene alone would end the wait during the fade-in, so Idle is also
            // required. The assert fails the test if RunUntil reports false.
            Assert.True(game.RunUntil(() => scenes.GetActiveScene() != from && Idle(scenes)));
            return scenes.GetActiveScene();
        }

        public static void Press(GameFixture game, EventID eventID, InputActionID action)
        {
            // The event carries player one and the action. Four frames give the handlers time to
            // apply any focus or value change before the caller checks.
            Post(eventID, new InputDeviceEventArgs(PlayerIndex.One, action));
            game.RunFrames(4);
        }

        public static void Key(GameFixture game, InputActionID action)
        {
            Press(game, InputEvent.Keyboard_ButtonPressed, action);
        }

        /// <summary>
        /// Back to the bottom scene (the main menu), discarding the scenes above it.
        /// </summary>
        public static void BackToMainMenu(GameFixture game)
        {
            ISceneManager scenes = game.Service<ISceneManager>();
            // The result is ignored on purpose: if a transition never ends, the final assert below
            // still fails. Index 0 is the bottom of the stack.
            game.RunUntil(() => !scenes.TransitionPending);
            UIScene main = scenes.GetSceneByIndex(0);
            // When main is already on top, no back request is posted.
            if (scenes.GetActiveScene() != main)
            {
                // The true flag discards the scenes above main on the way back.
                // BackFromTheBottomSceneWithScenesKeptAboveItStaysWhereItIs passes false and keeps
                // them.
                Post(UILibEvents.Scene_NavigateBackward, new SceneNavigateBackEventArgs(main.ControlHandle, true));
            }
            // One scene, main on top and idle: this is the state every constructor in the
            // collection waits for.
            Assert.True(game.RunUntil(() => scenes.GetSceneCount() == 1 && scenes.GetActiveScene() == main && Idle(scenes)));
        }
    }

    [Collection("Game")]
    public class SceneNavigationTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly ISceneManager _scenes;

        public SceneNavigationTests(GameFixture game)
        {
            _game = game;
            _scenes = game.Service<ISceneManager>();
            // Waiting here keeps a transition left over from the previous test out of this test's
            // assertions.
            Assert.True(_game.RunUntil(() => SceneSteps.Idle(_scenes)));
        }

        public void Dispose()
        {
            // Removes every handler this test subscribed with itself as owner, so later events do
            // not reach this disposed instance.
            GameServices<IEventService>.GetService().UnsubscribeAll(this);
            SceneSteps.BackToMainMenu(_game);
        }

        [Fact]
        public void ForwardLoadsTheSceneFilePlaysItsTransitionAndBackDiscardsIt()
        {
            UIScene main = _scenes.GetActiveScene();
            // Posted directly instead of through Open, so the frame right after the request can be
            // checked.
            SceneSteps.Post(UILibEvents.Scene_NavigateForward, new SceneNavigateForwardEventArgs("data\\ui\\testscenes\\nav_a.xml", false, null));
            _game.Game.RunOneFrame();
            // The file is loaded by a worker; the scene comes in with the ready event of a later frame.
            Assert.Same(main, _scenes.GetActiveScene());

            List<float> opacities = new List<float>();
            // While the new scene is on top, its VisibilityLevel is recorded every frame, so
            // intermediate fade values can be checked afterwards.
            Assert.True(_game.RunUntil(delegate
            {
                UIScene top = _scenes.GetActiveScene();
                if (top != main)
                {
                    opacities.Add(top.VisibilityLevel);
                }
                return top != main && !_scenes.TransitionPending;
            }));
            UIScene screen = _scenes.GetActiveScene();
            Assert.Equal("NavA", screen.Name);
            // The stack holds main at the bottom and NavA above it; main stays in the stack but is
            // not drawn.
            Assert.Equal(2, _scenes.GetSceneCount());
            // Its TransTo frames fade it in; the main menu is left unfocused and undrawn.
            Assert.Contains(opacities, o => o > 0f && o < 1f);
            Assert.Equal(1f, screen.VisibilityLevel);
            Assert.True(screen.Focused);
            Assert.False(main.Focused);
            Assert.False(main.Renderable);
            // The OK button gets the initial focus when the scene becomes current.
            Assert.True(((UIControl)screen.FindChildByName("OkButton")).Focused);

            // Its controls are registered with the engine, which draws them each frame.
            TextLabel title = (TextLabel)screen.FindChildByName("Title");
            Assert.True(title.IsRegistered);
            _game.Game.RunOneFrame();
            Assert.NotEqual(Vector2.Zero, title.TextOverflow);

            // The same list is reused to record NavA's fade-out.
            opacities.Clear();
            // Null arguments mean one scene back.
            SceneSteps.Post(UILibEvents.Scene_NavigateBackward, null);
            Assert.True(_game.RunUntil(delegate
            {
                opacities.Add(screen.VisibilityLevel);
                return _scenes.GetActiveScene() == main && !_scenes.TransitionPending;
            }));
            Assert.Contains(opacities, o => o > 0f && o < 1f);
            Assert.Equal(1, _scenes.GetSceneCount());
            Assert.True(main.Focused);
            Assert.True(main.Renderable);
            // Going back removes the scene from the manager and unregisters its controls; it is
            // not merely hidden.
            Assert.Null(_scenes.FindSceneByID(screen.ControlHandle));
            Assert.False(title.IsRegistered);
        }

        [Fact]
        public void ANavButtonWithStayVisibleKeepsItsSceneDrawnUnderTheOneItOpensOnlyTheTopTakesInputAndBackByIdDiscardsBoth()
        {
            UIScene main = _scenes.GetActiveScene();
            // NavA is opened without StayVisible; it is NavA's own button that opens NavB with
            // StayVisible.
            UIScene below = SceneSteps.Open(_game, "nav_a.xml", false);
            // Its OK button's NavButtonBehavior carries StayVisible from the scene file.
            SceneSteps.Key(_game, InputActionID.ActionKeyEnter);
            // After Enter, NavB is on top while NavA stays drawn with its controls registered, but
            // without focus.
            Assert.True(_game.RunUntil(() => _scenes.GetActiveScene() != below && SceneSteps.Idle(_scenes)));
            UIScene top = _scenes.GetActiveScene();
            Assert.Equal("NavB", top.Name);
            Assert.True(below.Renderable);
            Assert.True(below.FindChildByName("Title").IsRegistered);
            Assert.False(below.Focused);

            List<ButtonPressedArgs> pressed = new List<ButtonPressedArgs>();
            // The handler is subscribed with this as owner so that Dispose removes it.
            GameServices<IEventService>.GetService().Subscribe(UILibEvents.Button_Pressed, this,
                delegate(EventID id, object sender, EventComponentArgs args) { pressed.Add((ButtonPressedArgs)args); });
            // A single press, owned by NavB, shows that the drawn NavA underneath received no
            // input.
            SceneSteps.Key(_game, InputActionID.ActionKeyEnter);
            Assert.Single(pressed);
            Assert.Same(top, pressed[0].Owner);

            // The one-argument form, given main's handle, removes both scenes above main.
            SceneSteps.Post(UILibEvents.Scene_NavigateBackward, new SceneNavigateBackEventArgs(main.ControlHandle));
            Assert.True(_game.RunUntil(() => _scenes.GetActiveScene() == main && SceneSteps.Idle(_scenes)));
            Assert.Equal(1, _scenes.GetSceneCount());
            Assert.Null(_scenes.FindSceneByID(below.ControlHandle));
            Assert.Null(_scenes.FindSceneByID(top.ControlHandle));
        }

        [Fact]
        public void ForwardWithClearAllUnloadsEveryScene()
        {
            // The old main and its button are kept so the test can check after the clear that they
            // were unloaded.
            UIScene oldMain = _scenes.GetActiveScene();
            UIContainer oldHelp = oldMain.FindChildByName("HelpButton");
            UIScene screen = SceneSteps.Open(_game, "nav_b.xml", false);
            // The startup path is read from configuration, so the scene loaded after the clear is
            // a fresh main menu.
            string startPath = _game.Service<IConfigurationService>().GetString("StartupNavigationPath");

            // The fourth argument requests clear-all: every scene, main included, is unloaded
            // before the new file is loaded.
            SceneSteps.Post(UILibEvents.Scene_NavigateForward, new SceneNavigateForwardEventArgs(startPath, false, null, true));
            Assert.True(_game.RunUntil(() => _scenes.GetSceneCount() == 1 && _scenes.GetActiveScene() != screen && SceneSteps.Idle(_scenes)));
            UIScene main = _scenes.GetActiveScene();
            Assert.Equal("MainMenu", main.Name);
            // NotSame shows that a new instance was loaded rather than the old one brought back.
            Assert.NotSame(oldMain, main);
            Assert.Null(_scenes.FindSceneByID(oldMain.ControlHandle));
            Assert.False(oldHelp.IsRegistered);
            Assert.True(((UIControl)main.FindChildByName("HelpButton")).Focused);
        }

        [Fact]
        public void ClearAllDuringALoadDropsTheSceneBeingLoaded()
        {
            int loaded = 0;
            // Counting Scene_LoadReady tells the test when the loading worker has finished.
            GameServices<IEventService>.GetService().Subscribe(UILibEvents.Scene_LoadReady, this,
                delegate(EventID id, object sender, EventComponentArgs args) { loaded++; });
            _game.Game.RunOneFrame();
            string startPath = _game.Service<IConfigurationService>().GetString("StartupNavigationPath");
            try
            {
                // Calling the manager directly, not through an event, makes ClearAll run while the
                // load is still in flight.
                _scenes.NavigateForward(SceneSteps.Folder + "nav_a.xml", false, null);
                _scenes.ClearAll();
                // After the ready event arrives, two more frames let it be handled. The stack
                // stays empty, so the loaded scene was dropped.
                Assert.True(_game.RunUntil(() => loaded == 1));
                _game.RunFrames(2);
                Assert.Equal(0, _scenes.GetSceneCount());
                Assert.Null(_scenes.GetActiveScene());
            }
            finally
            {
                // The finally block restores a main menu even if an assert failed, because
                // BackToMainMenu and the next constructor need a scene at index 0.
                _scenes.ClearAll();
                _scenes.NavigateForward(startPath, false, null);
                Assert.True(_game.RunUntil(() => _scenes.GetSceneCount() == 1 && SceneSteps.Idle(_scenes)));
            }
        }

        [Fact]
        public void BackRequestWithArgumentsOfAnotherKindGoesBackOneScene()
        {
            UIScene main = _scenes.GetActiveScene();
            SceneSteps.Open(_game, "nav_b.xml", false);

            // Arguments that are a plain EventComponentArgs, not SceneNavigateBackEventArgs, are
            // handled like null: one scene back.
            SceneSteps.Post(UILibEvents.Scene_NavigateBackward, new EventComponentArgs());
            Assert.True(_game.RunUntil(() => _scenes.GetActiveScene() == main && SceneSteps.Idle(_scenes)));
            Assert.Equal(1, _scenes.GetSceneCount());
        }

        [Fact]
        public void BackFromTheBottomSceneWithScenesKeptAboveItStaysWhereItIs()
        {
            UIScene main = _scenes.GetActiveScene();
            UIScene first = SceneSteps.Open(_game, "nav_a.xml", false);
            UIScene second = SceneSteps.Open(_game, "nav_b.xml", false);
            // False keeps first and second in the stack above main while main becomes current, so
            // the count stays 3.
            SceneSteps.Post(UILibEvents.Scene_NavigateBackward, new SceneNavigateBackEventArgs(main.ControlHandle, false));
            Assert.True(_game.RunUntil(() => _scenes.GetActiveScene() == main && SceneSteps.Idle(_scenes)));
            Assert.Equal(3, _scenes.GetSceneCount());

            // A back button on the bottom scene: there is nothing behind it.
            SceneSteps.Post(UILibEvents.Scene_NavigateBackward, null);
            // Five frames run without a wait condition, because nothing is expected to change.
            _game.RunFrames(5);
            Assert.Same(main, _scenes.GetActiveScene());
            Assert.True(main.Focused);

            // The scenes kept above the current one are removed without moving it.
            Assert.True(_scenes.RemoveScene(second));
            Assert.True(_scenes.RemoveScene(first));
            _game.RunFrames(2);
            Assert.Same(main, _scenes.GetActiveScene());
            Assert.Equal(1, _scenes.GetSceneCount());
        }

        [Fact]
        public void RemovingTheTopSceneMakesTheSceneBelowItCurrent()
        {
            UIScene main = _scenes.GetActiveScene();
            UIScene screen = SceneSteps.Open(_game, "nav_b.xml", false);
            UIContainer ok = screen.FindChildByName("OkButton");

            // The removed scene's controls are unregistered, and the scene below becomes current.
            Assert.True(_scenes.RemoveScene(screen));
            _game.RunFrames(2);
            Assert.Same(main, _scenes.GetActiveScene());
            Assert.False(ok.IsRegistered);

            // Removal plays no transition: the caller shows the scene below again.
            main.Renderable = true;
            main.Focused = true;
        }
    }
}
