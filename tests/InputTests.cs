/*
 * Subscribes to mouse-move events for each test and first places the pointer at 100,100, so every
 * test starts from a known position with an empty list of moves. The tests then check several
 * things: the position and delta of a move, which of the input mask, the mouse flag and a visible
 * guide stop polling, how posted key presses move focus in the main menu, the stick-direction
 * helper, and vibration on pads that are not connected.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The input component of the started game. In-process MonoGame pumps no SDL events, so no
    /// key, button or pad reaches it; the mouse position does (Mouse.SetPosition moves the
    /// pointer that Mouse.GetState reads). A real key press reaching the running program is
    /// shown by ExitTests (xdotool under Xvfb).
    /// </summary>
    [Collection("Game")]
    public class InputTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly IEventService _events;
        /// <summary>
        /// Moves delivered since the last MoveMouse; most checks expect exactly one.
        /// </summary>
        private readonly List<InputDeviceEventArgs> _moves = new List<InputDeviceEventArgs>();

        public InputTests(GameFixture game)
        {
            _game = game;
            _events = game.Service<IEventService>();
            _events.Subscribe(InputEvent.Mouse_Moved, this, delegate(EventID id, object sender, EventComponentArgs args)
            {
                _moves.Add((InputDeviceEventArgs)args);
            });
            MoveMouse(100, 100);
        }

        public void Dispose()
        {
            _events.UnsubscribeAll(this);
            _game.RunFrames(1);
        }

        /// <summary>Moves the pointer and runs frames until the moves are delivered.</summary>
        private void MoveMouse(int x, int y)
        {
            Mouse.SetPosition(x, y);
            // Three frames let the move be posted, and clearing afterwards drops that move, so
            // each test sees only its own moves.
            _game.RunFrames(3);
            _moves.Clear();
        }

        private static MouseMoveContext Single(List<InputDeviceEventArgs> moves)
        {
            InputDeviceEventArgs move = Assert.Single(moves);
            Assert.Equal(PlayerIndex.One, move.PlayerIndex);
            Assert.Equal(InputActionID.Mouse_Movement, move.ActionID);
            return (MouseMoveContext)move.Context;
        }

        [Fact]
        public void MouseMoveIsPostedOnceWithPositionAndDelta()
        {
            Mouse.SetPosition(130, 80);
            // Five frames still give a single event, because frames that see no change in position
            // post nothing.
            _game.RunFrames(5);

            MouseMoveContext move = Single(_moves);
            Assert.Equal(new Vector2(130, 80), move.Position);
            // The delta is the new position minus the base point: 130 - 100 = 30 and 80 - 100 =
            // -20.
            Assert.Equal(new Vector2(30, -20), move.Delta);
        }

        [Fact]
        public void MaskFlagsAndGuideStopPollingAndTheNextPollSpansTheWholeMove()
        {
            IGameInputService input = _game.Service<IGameInputService>();
            Action[] stop = { () => input.InputMask.Set(PlayerIndex.One, false), () => input.UseMouse = false, () => Guide.SimulateVisible = true };
            Action[] resume = { () => input.InputMask.Set(PlayerIndex.One, true), () => input.UseMouse = true, () => Guide.SimulateVisible = false };
            try
            {
                for (int i = 0; i < stop.Length; i++)
                {
                    // Each way of stopping is tried in turn. While polling is stopped, the pointer
                    // goes to 110,100 and then to 120,105 with no event posted.
                    stop[i]();
                    Mouse.SetPosition(110, 100);
                    _game.RunFrames(2);
                    Mouse.SetPosition(120, 105);
                    _game.RunFrames(3);
                    Assert.Empty(_moves);

                    resume[i]();
                    _game.RunFrames(3);
                    // The first poll after resuming compares against the last polled point,
                    // 100,100, so it gives one move of 20,5 instead of 10,5 from the intermediate
                    // point.
                    Assert.Equal(new Vector2(20, 5), Single(_moves).Delta);
                    // Back to the base point with the list cleared, ready for the next way of
                    // stopping.
                    MoveMouse(100, 100);
                }

                // Masking another player leaves player one's devices polled.
                input.InputMask.Set(PlayerIndex.Two, false);
                Mouse.SetPosition(101, 100);
                _game.RunFrames(3);
                // One move of 1,0, from 100,100 to 101,100.
                Assert.Equal(new Vector2(1, 0), Single(_moves).Delta);
            }
            finally
            {
                // Every resume runs, even for stops never reached, because Guide.SimulateVisible
                // is static and a stopped flag would carry over into other tests.
                foreach (Action action in resume)
                {
                    action();
                }
                input.InputMask.Set(PlayerIndex.Two, true);
            }
        }

        [Fact]
        public void ArrowAndEnterKeysAsTheComponentPostsThemReachTheFocusedControl()
        {
            ISceneManager scenes = _game.Service<ISceneManager>();
            // Waits up to 600 frames for a scene to be loaded with no transition running.
            Assert.True(_game.RunUntil(() => scenes.GetSceneCount() > 0 && !scenes.TransitionPending));
            UIScene menu = scenes.GetActiveScene();
            Assert.Equal("MainMenu", menu.Name);
            UIControl help = (UIControl)menu.FindChildByName("HelpButton");
            UIControl exit = (UIControl)menu.FindChildByName("ExitButton");
            Assert.True(help.Focused);

            Press(Keys.Down);
            Assert.True(exit.Focused);
            Press(Keys.Up);
            Assert.True(help.Focused);

            Press(Keys.Enter);
            // Enter on the focused Help button opens the Help scene, and Enter there returns to
            // the same menu instance.
            Assert.True(_game.RunUntil(() => scenes.GetActiveScene().Name == "Help" && !scenes.TransitionPending));
            Press(Keys.Enter);
            Assert.True(_game.RunUntil(() => scenes.GetActiveScene() == menu && !scenes.TransitionPending));
        }

        /// <summary>Posts a key press the way the component posts it: the Keys value as the action.</summary>
        private void Press(Keys key)
        {
            // The Keys value is cast straight to InputActionID, so the menu reads the action as a
            // key code.
            _events.PostEvent(InputEvent.Keyboard_ButtonPressed, this, new InputDeviceEventArgs(PlayerIndex.One, (InputActionID)key));
            _game.RunFrames(3);
        }

        [Fact]
        public void StickDirectionFollowsTheCurrentValueAndAReleasedStickPointsNowhere()
        {
            // The first vector decides the direction: -0.8,0.5 gives West, and 0.2,0.5 gives North
            // even though the second argument points east. A zero first vector gives None.
            Assert.Equal(StickDirection.West, StickDirectionHelper.GetDirection(new Vector2(-0.8f, 0.5f), Vector2.Zero));
            Assert.Equal(StickDirection.North, StickDirectionHelper.GetDirection(new Vector2(0.2f, 0.5f), new Vector2(0.8f, 0)));
            Assert.Equal(StickDirection.None, StickDirectionHelper.GetDirection(Vector2.Zero, new Vector2(0.8f, 0)));
        }

        [Fact]
        public void VibrationIsRefusedForPadsThatAreNotConnected()
        {
            IGameInputService input = _game.Service<IGameInputService>();
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
            {
                // For each of the four players the pad is not connected, so SetVibration refuses
                // even full strength on both motors and returns false.
                Assert.False(GamePad.GetState(player).IsConnected);
                Assert.False(input.SetVibration(player, 1.0f, 1.0f, TimeSpan.FromSeconds(1)));
            }
        }
    }
}
