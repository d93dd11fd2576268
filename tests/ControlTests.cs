/*
 * Checks input handling, focus links and inherited layout in the controls test scene. The
 * constructor opens a fresh copy of the scene for each test and subscribes to Button_Pressed;
 * Dispose unsubscribes and goes back to the main menu. SceneSteps sends keys, gamepad buttons and
 * stick moves as input, and the asserts read focus, presses and derived values afterwards.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Controls of data/ui/testscenes/controls.xml in the started game: three buttons linked for focus
    /// moves (Bottom starts disabled and links down to a name the scene lacks), and a panel with a
    /// child.
    /// </summary>
    [Collection("Game")]
    public class ControlTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly List<ButtonPressedArgs> _pressed = new List<ButtonPressedArgs>();
        private UIScene _scene;

        public ControlTests(GameFixture game)
        {
            _game = game;
            _scene = SceneSteps.Open(game, "controls.xml", false);
            GameServices<IEventService>.GetService().Subscribe(UILibEvents.Button_Pressed, this,
                delegate(EventID id, object sender, EventComponentArgs args) { _pressed.Add((ButtonPressedArgs)args); });
        }

        public void Dispose()
        {
            GameServices<IEventService>.GetService().UnsubscribeAll(this);
            SceneSteps.BackToMainMenu(_game);
        }

        private UIControl Control(string name)
        {
            return (UIControl)_scene.FindChildByName(name);
        }

        [Fact]
        public void FocusMovesByKeysPadAndStickTriggersPressTheFocusedControlAndItsStateAnimationPlays()
        {
            UIControl left = Control("Left");
            UIControl right = Control("Right");
            // DefaultControlID gives the focus; the FocusedEnabled frame of Left's timeline shows it.
            Assert.True(left.Focused);
            Assert.Equal(1f, left.VisibilityLevel);

            SceneSteps.Key(_game, InputActionID.ActionKeyRight);
            Assert.True(right.Focused);
            Assert.False(left.Focused);
            // Losing the focus plays Left's state animation to a visibility of 0.5.
            Assert.Equal(0.5f, left.VisibilityLevel);

            // The D-pad and the left stick move the focus the same way the arrow keys do.
            SceneSteps.Press(_game, InputEvent.GamePad_ButtonPressed, InputActionID.ActionDPadLeft);
            Assert.True(left.Focused);
            Assert.Equal(1f, left.VisibilityLevel);
            SceneSteps.Press(_game, InputEvent.GamePad_LeftStickDirectionChanged, InputActionID.ActionLeftStickRight);
            Assert.True(right.Focused);

            // Enter presses Right, Left moves the focus, and Gamepad A then presses Left, giving
            // two presses in that order.
            SceneSteps.Key(_game, InputActionID.ActionKeyEnter);
            SceneSteps.Key(_game, InputActionID.ActionKeyLeft);
            SceneSteps.Press(_game, InputEvent.GamePad_ButtonPressed, InputActionID.Gamepad_A);
            // A trigger of another action does nothing.
            SceneSteps.Press(_game, InputEvent.GamePad_ButtonPressed, InputActionID.Gamepad_B);
            Assert.Equal(2, _pressed.Count);
            Assert.Same(right, _pressed[0].Target);
            Assert.Same(left, _pressed[1].Target);
            // The press names the scene as its owner.
            Assert.Same(_scene, _pressed[1].Owner);
        }

        [Fact]
        public void PositionOpacityAndScaleComeDownThroughTheTree()
        {
            UIContainer caption = _scene.FindChildByName("Panel\\Caption");
            // Each Actual value combines the caption's own setting with those of the containers
            // above it.
            Assert.Equal(new Vector2(110f, 55f), caption.ActualPosition);
            Assert.Equal(0.25f, caption.ActualOpacity);
            Assert.Equal(new Vector2(1f, 3f), caption.ActualScale);

            _scene.FindChildByName("Panel").SetProperty("Position", new Vector2(0f, 0f));
            // With Panel at the origin the caption sits at (10, 5), so Panel had added (100, 50)
            // to reach (110, 55). GetProperty by name sees the new value with no frame run in
            // between.
            Assert.Equal(new Vector2(10f, 5f), caption.GetProperty("ActualPosition"));
        }

        [Fact]
        public void AFocusedDisabledControlTakesNoInputUntilEnabled()
        {
            UIControl left = Control("Left");
            UIControl bottom = Control("Bottom");
            SceneSteps.Key(_game, InputActionID.ActionKeyDown);
            // Bottom can be reached by Down and can hold the focus while it is disabled.
            Assert.True(bottom.Focused);

            SceneSteps.Key(_game, InputActionID.ActionKeyEnter);
            SceneSteps.Key(_game, InputActionID.ActionKeyUp);
            // While disabled it ignores Enter and Up: there is no press and the focus stays on it.
            Assert.Empty(_pressed);
            Assert.True(bottom.Focused);

            bottom.Enabled = true;
            // Its down link names no control: the focus stays.
            SceneSteps.Key(_game, InputActionID.ActionKeyDown);
            Assert.True(bottom.Focused);
            SceneSteps.Key(_game, InputActionID.ActionKeyUp);
            // Up links back to Left, which takes the focus.
            Assert.True(left.Focused);
            Assert.False(bottom.Focused);
        }
    }
}
