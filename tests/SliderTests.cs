/*
 * Tests a test scene's slider, chooser and progress bar. The controls are driven by posted input
 * events or by setting CurrentProgress, and the results are read from indicator positions, legend
 * text, arrow visibility and marker colours. The constructor opens a fresh copy of the scene and
 * records each Slider_SelectionChanged event in _changes; Dispose unsubscribes and returns to the
 * main menu. Indicator positions are read only after frames have run, so each indicator's
 * animation has reached the frame for its value.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Behaviors;
using Fensavex.Framework.UI.Elements;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// A screen's legend formatter, named by data/ui/testscenes/slider.xml: the template with the value put in.
    /// </summary>
    public class TemplateFormatter : IUITextFormatter
    {
        public string Format(object value, string formatData)
        {
            // string.Format puts the value in the template's placeholder, so a template "{0} of
            // 200" with 150 gives "150 of 200", the legend the Bar test expects.
            return string.Format(formatData, value);
        }
    }

    /// <summary>
    /// data/ui/testscenes/slider.xml in the started game: the Volume slider (0 to 100 from 50, step 1,
    /// speeding up by 1 each 0.1 s of input kept within 0.5 s), the Chooser (0 to 2, with arrows)
    /// and the Bar progress bar (0 to 200, legend through TemplateFormatter). Each indicator's
    /// frames move it 10 units apart.
    /// </summary>
    [Collection("Game")]
    public class SliderTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly UIScene _scene;
        /// <summary>
        /// Holds the change events in arrival order for the whole test; the constructor subscribes
        /// with this as owner so that Dispose removes the handler.
        /// </summary>
        private readonly List<SelectionChangedEventArgs> _changes = new List<SelectionChangedEventArgs>();

        public SliderTests(GameFixture game)
        {
            _game = game;
            _scene = SceneSteps.Open(game, "slider.xml", false);
            GameServices<IEventService>.GetService().Subscribe(UILibEvents.Slider_SelectionChanged, this,
                delegate(EventID id, object sender, EventComponentArgs args) { _changes.Add((SelectionChangedEventArgs)args); });
        }

        public void Dispose()
        {
            GameServices<IEventService>.GetService().UnsubscribeAll(this);
            SceneSteps.BackToMainMenu(_game);
        }

        private T Behavior<T>(string owner) where T : CodeBehindComponent
        {
            // Returns the component of type T attached to the named child; the cast throws if it
            // is of another type.
            return (T)_scene.FindChildByName(owner).GetComponentByType(typeof(T));
        }

        private float IndicatorX(string path)
        {
            // Ten frames let the indicator settle on the frame for the current value before its X
            // is read.
            _game.RunFrames(10);
            return _scene.FindChildByName(path).Position.X;
        }

        [Fact]
        public void KeysPadAndStickMoveTheSliderAndItsIndicatorAndLegendFollow()
        {
            SliderBehavior volume = Behavior<SliderBehavior>("Volume");
            // The value maps linearly onto the five frames 0 to 40: 50 of 100 gives frame 2, so X
            // is 20.
            Assert.Equal(20f, IndicatorX("Volume\\Fill"));
            Assert.Equal("50", _scene.FindChildByName("Volume\\Legend").Text);

            // Right gives 51. The 40-frame gaps keep each press outside the cooldown, so each step
            // stays 1.
            SceneSteps.Key(_game, InputActionID.KB_Right);
            _game.RunFrames(40);
            // Pad left gives 50, then the stick held left gives 49.
            SceneSteps.Press(_game, InputEvent.GamePad_ButtonPressed, InputActionID.GamePad_PadLeft);
            _game.RunFrames(40);
            SceneSteps.Post(InputEvent.GamePad_LeftStickMoving, new InputDeviceEventArgs(PlayerIndex.One,
                InputActionID.GamePad_LeftStickPosition, new StickInputContext(new Vector2(-0.9f, 0f), new Vector2(-0.5f, 0f))));
            _game.RunFrames(4);
            // An up key does nothing on a horizontal slider.
            SceneSteps.Key(_game, InputActionID.KB_Up);

            // Three moves make three events, 51, 50 and 49; the up key added none.
            Assert.Equal(49, volume.CurrentProgress);
            Assert.Equal("49", _scene.FindChildByName("Volume\\Legend").Text);
            Assert.Equal(new long[] { 51, 50, 49 }, _changes.ConvertAll(c => c.CurrentSelection).ToArray());
            Assert.Equal(50, _changes[2].PrevSelection);
            Assert.Same(_scene.FindChildByName("Volume"), _changes[0].Target);

            // Setting the value directly moves the indicator to the end frames, 40 at 100 and 0 at
            // 0.
            volume.CurrentProgress = 100;
            Assert.Equal(40f, IndicatorX("Volume\\Fill"));
            volume.CurrentProgress = 0;
            Assert.Equal(0f, IndicatorX("Volume\\Fill"));
        }

        [Fact]
        public void InputKeptWithinTheCooldownSpeedsTheStepUpAndAPauseResetsIt()
        {
            // A right press on each of 20 frames in a row keeps the input within the cooldown, so
            // the step grows.
            for (int frame = 0; frame < 20; frame++)
            {
                SceneSteps.Post(InputEvent.Keyboard_ButtonPressed, new InputDeviceEventArgs(PlayerIndex.One, InputActionID.KB_Right));
                _game.Game.RunOneFrame();
            }
            // After the pause, one more press should step by 1 again.
            _game.RunFrames(40);
            SceneSteps.Key(_game, InputActionID.KB_Right);

            // Each step is the change event's new value minus its previous one.
            List<long> steps = _changes.ConvertAll(c => c.CurrentSelection - c.PrevSelection);
            Assert.Equal(1, steps[0]);
            // The last step of the burst is the second to last, and it must have reached at least
            // 3.
            Assert.True(steps[steps.Count - 2] >= 3);
            // Through the burst the step sizes never shrink.
            for (int i = 1; i < steps.Count - 1; i++)
            {
                Assert.True(steps[i] >= steps[i - 1]);
            }
            Assert.Equal(1, steps[steps.Count - 1]);
        }

        [Fact]
        public void TheChooserHidesTheArrowAtEachLimitAndGreysItsMarkerWithoutFocus()
        {
            SliderChooserBehavior chooser = Behavior<SliderChooserBehavior>("Chooser");
            UIContainer marker = _scene.FindChildByName("Chooser\\Marker");
            UIContainer leftArrow = _scene.FindChildByName("Chooser\\LeftArrow");
            UIContainer rightArrow = _scene.FindChildByName("Chooser\\RightArrow");
            // Without focus the marker is grey, and at 0 the left arrow is hidden.
            Assert.Equal(chooser.Grey, marker.BaseColor);
            Assert.False(leftArrow.Renderable);
            Assert.True(rightArrow.Renderable);

            // Down moves focus from Volume to Chooser, which turns the marker white.
            SceneSteps.Key(_game, InputActionID.KB_Down);
            Assert.True(((UIControl)_scene.FindChildByName("Chooser")).Focused);
            Assert.Equal(chooser.White, marker.BaseColor);

            // At 1, both arrows show. The pauses between presses avoid the speed-up.
            SceneSteps.Key(_game, InputActionID.KB_Right);
            Assert.True(leftArrow.Renderable);
            Assert.True(rightArrow.Renderable);
            _game.RunFrames(40);
            SceneSteps.Key(_game, InputActionID.KB_Right);
            _game.RunFrames(40);
            // Two presses reach the limit 2; a third leaves it at 2 and keeps the right arrow
            // hidden.
            SceneSteps.Key(_game, InputActionID.KB_Right);
            Assert.Equal(2, chooser.CurrentProgress);
            Assert.True(leftArrow.Renderable);
            Assert.False(rightArrow.Renderable);
            Assert.Equal(20f, IndicatorX("Chooser\\Marker"));

            // Up moves focus away from the chooser, so the marker goes grey again.
            SceneSteps.Key(_game, InputActionID.KB_Up);
            Assert.Equal(chooser.Grey, marker.BaseColor);
        }

        [Fact]
        public void TheProgressBarHoldsTheFrameOfItsValueAndFormatsItsLegend()
        {
            ProgressBarBehavior bar = Behavior<ProgressBarBehavior>("Bar");
            Assert.Equal("0 of 200", _scene.FindChildByName("Bar\\Legend").Text);

            // 150 of 200 maps to frame 3, so X is 30.
            bar.CurrentProgress = 150;
            Assert.Equal(30f, IndicatorX("Bar\\Fill"));
            Assert.Equal("150 of 200", _scene.FindChildByName("Bar\\Legend").Text);

            // 500 is clamped to the maximum 200, which puts the indicator on the last frame, 40.
            bar.CurrentProgress = 500;
            Assert.Equal(200, bar.CurrentProgress);
            Assert.Equal(40f, IndicatorX("Bar\\Fill"));
            bar.CurrentProgress = 50;
            Assert.Equal(10f, IndicatorX("Bar\\Fill"));
            Assert.Equal("50 of 200", _scene.FindChildByName("Bar\\Legend").Text);
        }

        /// <summary>
        /// A screen's slider that handles the up key itself, in an override without attributes.
        /// </summary>
        private class UpKeySlider : SliderBehavior
        {
            /// <summary>
            /// Counts the calls that reached the override.
            /// </summary>
            public int Ups;

            protected override bool OnButtonUp(EventID eventID, EventComponentArgs args)
            {
                Ups++;
                return true;
            }
        }

        [Fact]
        public void AnOverridingHandlerGetsTheEventsOfTheHandlerItOverrides()
        {
            UpKeySlider slider = new UpKeySlider();
            // ProcessEvent is called directly on a behavior that is in no scene. It returns the
            // override's true, so the up key was routed to OnButtonUp.
            Assert.True(slider.ProcessEvent(InputEvent.Keyboard_ButtonPressed, new InputDeviceEventArgs(PlayerIndex.One, InputActionID.KB_Up)));
            Assert.Equal(1, slider.Ups);
        }
    }
}
