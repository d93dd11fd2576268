/*
 * Polls each gamepad, the keyboard and the mouse once per Update while the system Guide is hidden,
 * compares each device with the snapshot kept from the previous poll, and posts the differences as
 * input events through IEventService. A per-player InputMask decides which pads are read, and
 * keyboard and mouse follow player one's mask. Initialize must run first, since it fetches the
 * event service and takes the baseline snapshots. Gamepad vibration is timed against the game
 * clock and switched off by the polling loop once its end time passes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Input
{
	public class GameInputComponent : Microsoft.Xna.Framework.GameComponent, IGameInputService
	{
		/// <summary>
		/// Holds, for one player, the previous poll's pad state plus the timestamps that throttle
		/// stick direction events and end vibration.
		/// </summary>
		private class GamepadContext
		{
			private GamePadState _gamepadState;
			private TimeSpan _lastLeftStickMoveTime;
			private TimeSpan _lastRightStickMoveTime;
			private TimeSpan _vibrationEnd;
			private bool _vibrationActive;

			public GamepadContext()
			{
				_lastLeftStickMoveTime = new TimeSpan(0);
				_lastRightStickMoveTime = new TimeSpan(0);
				_vibrationActive = false;
			}

			public TimeSpan LastLeftStickMoveTime
			{
				get { return _lastLeftStickMoveTime; }
				set { _lastLeftStickMoveTime = value; }
			}

			public TimeSpan LastRightStickMoveTime
			{
				get { return _lastRightStickMoveTime; }
				set { _lastRightStickMoveTime = value; }
			}

			public GamePadState GamePad
			{
				get { return _gamepadState; }
				set { _gamepadState = value; }
			}

			public bool VibrationActive
			{
				get { return _vibrationActive; }
				set { _vibrationActive = value; }
			}

			public TimeSpan VibrationEnd
			{
				get { return _vibrationEnd; }
				set { _vibrationEnd = value; }
			}
		}

		/// <summary>
		/// Direction-changed events for a held stick repeat at most once per 300 ms.
		/// </summary>
		private static TimeSpan _MoveTimeout = new TimeSpan(0, 0, 0, 0, 300);
		/// <summary>
		/// Stick deflections and axis changes smaller than 0.05 are treated as zero.
		/// </summary>
		private static float _MoveThreshold = 0.05f;

		private bool _useGamePad;
		private bool _useKeyboard;
		private bool _useMouse;
		private InputMask _inputMask;

		private GamepadContext[] _gamepadState;
		private KeyboardState _keyboardState;
		private MouseState _mouseState;

		private Fensavex.Framework.Event.IEventService _eventService;

		public GameInputComponent(Game game)
			: base(game)
		{
			_useGamePad = true;
			_useKeyboard = true;
			_useMouse = true;

			_inputMask = new InputMask();
			_eventService = null;
			// One context per player, indexed by the PlayerIndex cast to int.
			_gamepadState = new GamepadContext[UsefulConstants.MaxPlayerCount];
			for (int i = 0; i < UsefulConstants.MaxPlayerCount; i++)
			{
				_gamepadState[i] = new GamepadContext();
			}
		}

		public override void Initialize()
		{
			// Fetched here rather than in the constructor; every event post goes through it, so
			// Update must not run before Initialize.
			_eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

			for (int i = 0; i < UsefulConstants.MaxPlayerCount; i++)
			{
				if(_useGamePad)
					_gamepadState[i].GamePad = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.Circular);
			}
			if (_useKeyboard)
				_keyboardState = Keyboard.GetState();
			if(_useMouse)
				_mouseState = Mouse.GetState();

			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			// While the Guide is visible no snapshots are refreshed, so the first poll after it
			// closes is compared with the state from before it opened.
			if (!Guide.IsVisible)
			{
				// Check Gamepads
				for (int i = 0; i < UsefulConstants.MaxPlayerCount; i++)
				{
					PlayerIndex playerIndex = (PlayerIndex)i;
					if (_useGamePad && InputMask.Get(playerIndex))
					{
						ProcessGamePad(playerIndex, gameTime);
					}
				}

				// Check Keyboard
				if (_useKeyboard && InputMask.Get(PlayerIndex.One))
				{
					ProcessKeyboard();
				}

				// Check Mouse
				if (_useMouse && InputMask.Get(PlayerIndex.One))
				{
					ProcessMouse();
				}

				base.Update(gameTime);
			}
		}

		#region Public Members

		public InputMask InputMask
		{
			get { return _inputMask; }
		}

		public bool UseGamePad
		{
			get { return _useGamePad; }
			set { _useGamePad = value; }
		}

		public bool UseKeyboard
		{
			get { return _useKeyboard; }
			set { _useKeyboard = value; }
		}

		public bool UseMouse
		{
			get { return _useMouse; }
			set { _useMouse = value; }
		}

		/// <summary>
		/// Vibration starts only if the stored snapshot shows the pad connected, and the return
		/// value reports whether it started. The end time is the current game time plus duration,
		/// and ProcessGamePad stops the motors on the first poll at or after that time.
		/// </summary>
		public bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor, TimeSpan duration)
		{
			int index = (int)playerIndex;
			bool result = _gamepadState[index].GamePad.IsConnected;
			if (result)
			{
				// Set duration
				IGameTimeService gameTimeService = GameServices<IGameTimeService>.GetService();
				_gamepadState[index].VibrationEnd = gameTimeService.GetCurrentGameTime().TotalGameTime + duration;
				_gamepadState[index].VibrationActive = true;
				GamePad.SetVibration(playerIndex, leftMotor, rightMotor);
			}

			return result;
		}
		#endregion
		#region Private Members

		/// <summary>
		/// Maps previous and current states to Pressed (up to down), Released (down to up) or
		/// Pressing (held). Returns false only when the button was up in both polls.
		/// </summary>
		private bool CheckGamepadButtonState(PlayerIndex playerIndex, InputActionID buttonID, ButtonState currentState, ButtonState prevState)
		{
			if (prevState == ButtonState.Released && currentState == ButtonState.Released)
				return false;

			InputDeviceEventArgs eventArgs = new InputDeviceEventArgs(playerIndex, buttonID);
			if (ButtonState.Pressed == currentState && prevState == ButtonState.Released)
			{
				_eventService.PostEvent(InputEvent.GamePad_ButtonPressed, this, eventArgs);
			}
			else if(currentState == ButtonState.Released && ButtonState.Pressed == prevState)
			{
				_eventService.PostEvent(InputEvent.GamePad_ButtonReleased, this, eventArgs);
			}
			else if(ButtonState.Pressed == currentState && ButtonState.Pressed == prevState)
			{
				_eventService.PostEvent(InputEvent.GamePad_ButtonPressing, this, eventArgs);
			}

			return true;
		}

		/// <summary>
		/// Moved is posted when the vector differs from the previous poll, and Moving is posted on
		/// every poll where the stick is off exact center, so both can fire together. Any stickID
		/// other than the left stick is treated as the right.
		/// </summary>
		private bool CheckThumbstick(PlayerIndex playerIndex, InputActionID stickID, Vector2 currentState, Vector2 prevState)
		{
			bool moving = currentState != prevState;
			if (moving)
			{
				EventID eventId = InputActionID.Gamepad_LeftStickMovement == stickID ? InputEvent.GamePad_LeftStickMoved : InputEvent.GamePad_RightStickMoved;
				InputDeviceEventArgs args = new InputDeviceEventArgs(playerIndex, stickID, new StickInputContext(currentState, prevState));
				_eventService.PostEvent(eventId, this, args);
			}

			if (currentState.X != 0 || currentState.Y != 0)
			{
				EventID eventId = InputActionID.Gamepad_LeftStickMovement == stickID ? InputEvent.GamePad_LeftStickMoving : InputEvent.GamePad_RightStickMoving;
				InputDeviceEventArgs args = new InputDeviceEventArgs(playerIndex, stickID, new StickInputContext(currentState, prevState));
				_eventService.PostEvent(eventId, this, args);	
			}

			return moving;
		}

		/// <summary>
		/// Example: 0.03 with precision 0.05 becomes 0, while -0.2 is returned unchanged.
		/// </summary>
		private float Normalize(float value, float precision)
		{
			if (Math.Abs(value) < precision)
				return 0.0f;

			return value;
		}

		/// <summary>
		/// Posts at most one direction event per stick per _MoveTimeout while the stick is pushed
		/// past the threshold, naming the dominant direction. Returning the stick to center clears
		/// the stored time so the next push can fire at once.
		/// </summary>
		private bool CheckThumbstickDirectionChanged(
			PlayerIndex playerIndex,
			GameTime gameTime,
			InputActionID stickID,
			Vector2 currentState,
			Vector2 prevState)
		{
			TimeSpan lastMoveTime = InputActionID.Gamepad_LeftStickMovement == stickID ? _gamepadState[(int)playerIndex].LastLeftStickMoveTime : _gamepadState[(int)playerIndex].LastRightStickMoveTime;
			// After a reset the stored time is zero, so delta equals total game time and any push
			// after the first 300 ms of play passes the timeout check.
			TimeSpan delta = gameTime.TotalGameTime - lastMoveTime;

			float currentStateAbsX = Math.Abs(currentState.X);
			float currentStateAbsY = Math.Abs(currentState.Y);
			float diffX = Normalize(currentStateAbsX - Math.Abs(prevState.X), _MoveThreshold);
			float diffY = Normalize(currentStateAbsY - Math.Abs(prevState.Y), _MoveThreshold);
			
			// The diffs are changes in each axis's magnitude. The check fails only when both axes
			// shrink by at least the threshold: prev (0.8, 0.6) to current (0.5, 0.3) gives -0.3
			// and -0.3 and is skipped, while prev (0.8, 0) to current (0.5, 0) passes because
			// diffY is 0.
			if (diffX >= 0 || diffY >= 0)
			{
				// At least one axis must be deflected: X strictly above 0.05, or Y at or above it.
				if (currentStateAbsX > _MoveThreshold ||
					currentStateAbsY >= _MoveThreshold)
				{
					if (delta >= _MoveTimeout) // Check if enough time has passed to generate a new event
					{
						// Figure out which direction the stick is pointing
						EventID eventID = InputActionID.Gamepad_LeftStickMovement == stickID ? InputEvent.GamePad_LeftStickDirectionChanged : InputEvent.GamePad_RightStickDirectionChanged;
						InputActionID actionID = InputActionID.GeneralInput_InvalidAction;
						// The larger magnitude picks the axis and ties go to horizontal: (0.6,
						// -0.7) gives Down. The action uses the LeftStick direction IDs for either
						// stick; only the event ID tells the sticks apart.
						if (currentStateAbsX >= currentStateAbsY)
						{
							actionID = currentState.X > 0 ? InputActionID.Gamepad_LeftStickRight : InputActionID.Gamepad_LeftStickLeft;
						}
						else
						{
							actionID = currentState.Y > 0 ? InputActionID.Gamepad_LeftStickUp : InputActionID.Gamepad_LeftStickDown;
						}

						InputDeviceEventArgs args = new InputDeviceEventArgs(playerIndex, actionID);
						_eventService.PostEvent(eventID, this, args);
						if (InputActionID.Gamepad_LeftStickMovement == stickID)
						{
							// Stamping the time starts the hold-off, so a stick held in one
							// direction repeats every 300 ms.
							_gamepadState[(int)playerIndex].LastLeftStickMoveTime = gameTime.TotalGameTime;
						}
						else
						{
							_gamepadState[(int)playerIndex].LastRightStickMoveTime = gameTime.TotalGameTime;
						}
						return true;
					}
				}
			}
			
			// If we get here; check if the stick is back in it's unmoved position
			// If it is, reset the move state to allow another event to be generated
			if (	currentStateAbsX < _MoveThreshold && 
				currentStateAbsY < _MoveThreshold
				)
			{
				if (InputActionID.Gamepad_LeftStickMovement == stickID)
				{
					_gamepadState[(int)playerIndex].LastLeftStickMoveTime = new TimeSpan(0);
				}
				else
				{
					_gamepadState[(int)playerIndex].LastRightStickMoveTime = new TimeSpan(0);
				}
			}			

			return false;
		}

		/// <summary>
		/// Any change in trigger value posts Moved with the analog value, then treats the trigger
		/// as a button. A change from 0 posts Pressed and any other change posts Pressing, and
		/// reaching 0 also posts Released; for example, 0.4 to 0 posts Moved, Pressing and
		/// Released. A trigger held at a steady value posts nothing, unlike digital buttons.
		/// </summary>
		private bool CheckTrigger(PlayerIndex playerIndex, InputActionID triggerID, float currentState, float prevState)
		{
			bool moving = currentState != prevState;
			if (moving)
			{
				EventID eventId = InputActionID.Gamepad_LeftTrigger == triggerID ? InputEvent.GamePad_LeftTriggerMoved : InputEvent.GamePad_RightTriggerMoved;
				InputDeviceEventArgs args = new InputDeviceEventArgs(playerIndex, triggerID, currentState);
				_eventService.PostEvent(eventId, this, args);

				if (prevState == 0.0f)
				{
					_eventService.PostEvent(InputEvent.GamePad_ButtonPressed, this, new InputDeviceEventArgs(playerIndex, triggerID));
				}
				else
				{
					_eventService.PostEvent(InputEvent.GamePad_ButtonPressing, this, new InputDeviceEventArgs(playerIndex, triggerID));
				}

				if (currentState == 0.0f)
				{
					_eventService.PostEvent(InputEvent.GamePad_ButtonReleased, this, new InputDeviceEventArgs(playerIndex, triggerID));
				}
			}
			
			return moving;

		}

		private void ProcessGamePad(PlayerIndex playerIndex, GameTime gameTime)
		{
			int index = (int)playerIndex;
			GamePadState state = GamePad.GetState(playerIndex);

			// Check connection state
			if (state.IsConnected != _gamepadState[index].GamePad.IsConnected)
			{
				// Notify listeners
				InputDeviceEventArgs args = new InputDeviceEventArgs(playerIndex, InputActionID.GeneralInput_SystemNotification, state.IsConnected);
				_eventService.PostEvent(InputEvent.Input_DeviceConnectionChanged, this, args);

				_gamepadState[index].VibrationActive = false;
			}

			if (state.IsConnected)
			{
				// Process vibration
				if (_gamepadState[index].VibrationActive)
				{
					IGameTimeService gameTimeService = GameServices<IGameTimeService>.GetService();
					if (_gamepadState[index].VibrationEnd <= gameTimeService.GetCurrentGameTime().TotalGameTime)
					{
						_gamepadState[index].VibrationActive = false;
						GamePad.SetVibration(playerIndex, 0.0f, 0.0f);
					}
				}

				// Check digital buttons
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_A, state.Buttons.A, _gamepadState[index].GamePad.Buttons.A);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_B, state.Buttons.B, _gamepadState[index].GamePad.Buttons.B);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_X, state.Buttons.X, _gamepadState[index].GamePad.Buttons.X);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_Y, state.Buttons.Y, _gamepadState[index].GamePad.Buttons.Y);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_DPadDown, state.DPad.Down, _gamepadState[index].GamePad.DPad.Down);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_DPadUp, state.DPad.Up, _gamepadState[index].GamePad.DPad.Up);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_DPadLeft, state.DPad.Left, _gamepadState[index].GamePad.DPad.Left);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_DPadRight, state.DPad.Right, _gamepadState[index].GamePad.DPad.Right);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_Back, state.Buttons.Back, _gamepadState[index].GamePad.Buttons.Back);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_Start, state.Buttons.Start, _gamepadState[index].GamePad.Buttons.Start);

				// Process Thumbsticks
				CheckThumbstick(playerIndex, InputActionID.Gamepad_LeftStickMovement, state.ThumbSticks.Left, _gamepadState[index].GamePad.ThumbSticks.Left);
				CheckThumbstick(playerIndex, InputActionID.Gamepad_RightStickMovement, state.ThumbSticks.Right, _gamepadState[index].GamePad.ThumbSticks.Right);

				// Check Thumbstick Direction
				CheckThumbstickDirectionChanged(playerIndex,
					gameTime,
					InputActionID.Gamepad_LeftStickMovement,
					state.ThumbSticks.Left,
					_gamepadState[index].GamePad.ThumbSticks.Left);
				CheckThumbstickDirectionChanged(playerIndex,
					gameTime,
					InputActionID.Gamepad_RightStickMovement,
					state.ThumbSticks.Right,
					_gamepadState[index].GamePad.ThumbSticks.Right);

				// Process triggers
				CheckTrigger(playerIndex, InputActionID.Gamepad_LeftTrigger, state.Triggers.Left, _gamepadState[index].GamePad.Triggers.Left);
				CheckTrigger(playerIndex, InputActionID.Gamepad_RightTrigger, state.Triggers.Right, _gamepadState[index].GamePad.Triggers.Right);

				// Check shoulder buttons
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_LeftShoulder, state.Buttons.LeftShoulder, _gamepadState[index].GamePad.Buttons.LeftShoulder);
				CheckGamepadButtonState(playerIndex, InputActionID.Gamepad_RightShoulder, state.Buttons.RightShoulder, _gamepadState[index].GamePad.Buttons.RightShoulder);
			}

			// Stored even when the pad is disconnected, so the next poll can detect a
			// reconnection.
			_gamepadState[index].GamePad = state;
		}

		/// <summary>
		/// Each key down in the last poll gets Pressing if it is still down and Released if it is
		/// not, and each key newly down gets Pressed. Example: with A held and B just pressed, A
		/// posts Pressing and B posts Pressed. Key codes are cast directly to InputActionID.
		/// </summary>
		private void ProcessKeyboard()
		{
			KeyboardState newState = Keyboard.GetState();
			Keys[] newKeys = newState.GetPressedKeys();
			Keys[] oldKeys = _keyboardState.GetPressedKeys();

			for (int i = 0; i < oldKeys.Length; i++)
			{
				EventID ID = newState.IsKeyDown(oldKeys[i]) ? InputEvent.Keyboard_ButtonPressing : InputEvent.Keyboard_ButtonReleased;
				InputDeviceEventArgs args = new InputDeviceEventArgs(PlayerIndex.One, (InputActionID)oldKeys[i]);
				_eventService.PostEvent(ID, this, args);
			}

			for (int i = 0; i < newKeys.Length; i++)
			{
				if (_keyboardState.IsKeyUp(newKeys[i]))
				{
					InputDeviceEventArgs args = new InputDeviceEventArgs(PlayerIndex.One, (InputActionID)newKeys[i]);
					_eventService.PostEvent(InputEvent.Keyboard_ButtonPressed, this, args);
				}
			}


			_keyboardState = newState;
		}

		/// <summary>
		/// A change posts Pressed or Released; an unchanged pressed button posts Pressing, and an
		/// unchanged released one posts nothing. Returns whether the state changed.
		/// </summary>
		private bool CheckMouseButtonState(PlayerIndex playerIndex, InputActionID actionID, ButtonState currentState, ButtonState prevState)
		{
			bool stateChanged = currentState != prevState;
			if (stateChanged || (!stateChanged && currentState == ButtonState.Pressed))
			{
				// currentState == prevState (no change) and still Pressed
				EventID eventId = InputEvent.Mouse_ButtonPressing;
				if (stateChanged)
				{
					// State changed so set Press/Release
					eventId = ButtonState.Pressed == currentState ? InputEvent.Mouse_ButtonPressed : InputEvent.Mouse_ButtonReleased; 
				}
				InputDeviceEventArgs args = new InputDeviceEventArgs(playerIndex, actionID);
				_eventService.PostEvent(eventId, this, args);
			}

			return stateChanged;
		}

		private void ProcessMouse()
		{
			MouseState state = Mouse.GetState();

			// Check the buttons
			CheckMouseButtonState(PlayerIndex.One, InputActionID.Mouse_LeftButton, state.LeftButton, _mouseState.LeftButton);
			CheckMouseButtonState(PlayerIndex.One, InputActionID.Mouse_RightButton, state.RightButton, _mouseState.RightButton);
			CheckMouseButtonState(PlayerIndex.One, InputActionID.Mouse_MiddleButton, state.MiddleButton, _mouseState.MiddleButton);
			CheckMouseButtonState(PlayerIndex.One, InputActionID.Mouse_XButton1, state.XButton1, _mouseState.XButton1);
			CheckMouseButtonState(PlayerIndex.One, InputActionID.Mouse_XButton2, state.XButton2, _mouseState.XButton2);

			// Check Wheel
			if (state.ScrollWheelValue != _mouseState.ScrollWheelValue)
			{
				InputDeviceEventArgs args = new InputDeviceEventArgs(PlayerIndex.One, InputActionID.Mouse_Wheel, state.ScrollWheelValue - _mouseState.ScrollWheelValue);
				_eventService.PostEvent(InputEvent.Mouse_WheelScrolled, this, args);
			}

			// Check Mouse Move
			if (state.X != _mouseState.X || state.Y != _mouseState.Y)
			{
				// Carries both the absolute position and the per-poll delta, for example (100, 50)
				// to (104, 47) gives a delta of (4, -3).
				InputDeviceEventArgs args = new InputDeviceEventArgs(PlayerIndex.One, InputActionID.Mouse_Movement, new MouseMoveContext(state.X, state.Y, state.X - _mouseState.X, state.Y - _mouseState.Y));
				_eventService.PostEvent(InputEvent.Mouse_Moved, this, args);
			}

			_mouseState = state;
		}
		#endregion
	}
}
