/*
 * Drives button focus and presses through SceneSteps key and gamepad input and checks the results
 * with the scene manager. The constructor waits for the manager to settle and subscribes to
 * Button_FocusedChanged and Button_Pressed, collecting their args in order. Dispose unsubscribes
 * and returns to the main menu, so each test starts and ends there. Tooltip text is compared with
 * the localization service's strings for the tooltip IDs.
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
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The buttons of the program's own scenes: the main menu (Help opens help.xml, Exit) and the
    /// help scene (Back); a tooltip button inside a panel of data/ui/testscenes/controls.xml.
    /// </summary>
    [Collection("Game")]
    public class ButtonTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly ISceneManager _scenes;
        private readonly List<FocusedChangedEventArgs> _focusChanges = new List<FocusedChangedEventArgs>();
        private readonly List<ButtonPressedArgs> _pressed = new List<ButtonPressedArgs>();

        public ButtonTests(GameFixture game)
        {
            _game = game;
            _scenes = game.Service<ISceneManager>();
            // Waits until SceneSteps.Idle reports the manager settled, so the active scene found
            // by the tests is the main menu.
            Assert.True(_game.RunUntil(() => SceneSteps.Idle(_scenes)));
            IEventService events = GameServices<IEventService>.GetService();
            events.Subscribe(UILibEvents.Button_FocusedChanged, this,
                delegate(EventID id, object sender, EventComponentArgs args) { _focusChanges.Add((FocusedChangedEventArgs)args); });
            events.Subscribe(UILibEvents.Button_Pressed, this,
                delegate(EventID id, object sender, EventComponentArgs args) { _pressed.Add((ButtonPressedArgs)args); });
        }

        public void Dispose()
        {
            GameServices<IEventService>.GetService().UnsubscribeAll(this);
            SceneSteps.BackToMainMenu(_game);
        }

        /// <summary>
        /// Looks up the localized text for a string ID, which is what the tooltips must show.
        /// </summary>
        private static string Localized(string id)
        {
            return GameServices<ILocalizationService>.GetService().GetStringByID(id);
        }

        [Fact]
        public void FocusShowsTheLocalizedTooltipHelpOpensTheHelpSceneAndBackReturns()
        {
            UIScene main = _scenes.GetActiveScene();
            UIControl help = (UIControl)main.FindChildByName("HelpButton");
            UIControl exit = (UIControl)main.FindChildByName("ExitButton");
            UIContainer tooltip = main.FindChildByName("Tooltip");
            // Help has the focus when the menu opens, so its tooltip is the one shown.
            Assert.Equal(Localized("MainMenu_Help_Tooltip"), tooltip.Text);

            SceneSteps.Key(_game, InputActionID.ActionKeyDown);
            Assert.True(exit.Focused);
            Assert.Equal(Localized("MainMenu_Exit_Tooltip"), tooltip.Text);
            SceneSteps.Key(_game, InputActionID.ActionKeyUp);
            Assert.True(help.Focused);
            Assert.Equal(Localized("MainMenu_Help_Tooltip"), tooltip.Text);
            // Two focus moves give four events; index 1 is Exit gaining the focus and index 3 is
            // Help's event.
            Assert.Equal(4, _focusChanges.Count);
            Assert.Same(exit, _focusChanges[1].Target);
            Assert.True(_focusChanges[1].Focused);
            Assert.Same(help, _focusChanges[3].Target);

            SceneSteps.Key(_game, InputActionID.ActionKeyEnter);
            // Enter presses the focused Help button; frames run until another scene is on top and
            // the manager is idle.
            Assert.True(_game.RunUntil(() => _scenes.GetActiveScene() != main && SceneSteps.Idle(_scenes)));
            Assert.Same(help, _pressed[0].Target);
            UIScene helpScene = _scenes.GetActiveScene();
            Assert.Equal("Help", helpScene.Name);
            // The covered main menu is not drawn while the help scene is on top.
            Assert.False(main.Renderable);
            Assert.Equal(Localized("Help_Back_Tooltip"), helpScene.FindChildByName("Tooltip").Text);

            // Gamepad A presses the help scene's Back button, which returns to the main menu.
            SceneSteps.Press(_game, InputEvent.GamePad_ButtonPressed, InputActionID.Gamepad_A);
            Assert.True(_game.RunUntil(() => _scenes.GetActiveScene() == main && SceneSteps.Idle(_scenes)));
            // One scene is left, it is drawn again, and Help still has the focus.
            Assert.Equal(1, _scenes.GetSceneCount());
            Assert.True(main.Renderable);
            Assert.True(help.Focused);
        }

        [Fact]
        public void BackOnTheBottomSceneAndForwardWithoutAPathLeaveTheMainMenuOnTop()
        {
            UIScene main = _scenes.GetActiveScene();
            // Going back from the only scene and then forward with a null path must both leave the
            // menu as it is; five frames give each request time to run.
            SceneSteps.Post(UILibEvents.Scene_NavigateBackward, null);
            _game.RunFrames(5);
            SceneSteps.Post(UILibEvents.Scene_NavigateForward, new SceneNavigateForwardEventArgs(null, false, null));
            _game.RunFrames(5);
            Assert.Same(main, _scenes.GetActiveScene());
            Assert.Equal(1, _scenes.GetSceneCount());

            // The navigation flags were left clear: a later request is still served.
            SceneSteps.Open(_game, "nav_b.xml", false);
        }

        [Fact]
        public void ATooltipButtonInsideAPanelShowsItsTooltipInItsScene()
        {
            // Up from the scene's starting focus reaches the Inner button of Panel, and its
            // tooltip is shown in the Caption sibling inside the same panel.
            UIScene scene = SceneSteps.Open(_game, "controls.xml", false);
            SceneSteps.Key(_game, InputActionID.ActionKeyUp);
            Assert.True(((UIControl)scene.FindChildByName("Panel\\Inner")).Focused);
            Assert.Equal(Localized("MainMenu_Exit_Tooltip"), scene.FindChildByName("Panel\\Caption").Text);
        }
    }
}
