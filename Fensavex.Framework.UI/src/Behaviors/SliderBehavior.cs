/*
 * Turns directional button, key and left-stick input into changes of the inherited progress value,
 * so a progress bar acts as a slider along the one axis chosen by PositionType. Each input handler
 * checks the axis, the sign and trend of the real or simulated stick value, and whether the owner
 * may take input. It then adds or subtracts SliderStep plus an acceleration offset from
 * UpdateStepAcceleration, which keeps timing state across calls: the last input time and the start
 * of the current run of rapid inputs. Every progress change posts a selection event and refreshes
 * the indicator, the slider control and the legend.
 */
using GarageGames.Torque.Core;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.UI.Behaviors
{
    public class SliderBehavior : ProgressBarBehavior
    {
        /// <summary>
        /// The defaults give a step of 1 and no acceleration. With a cooldown of 0,
        /// UpdateStepAcceleration treats every input as the start of a new run, as long as game
        /// time does not go backwards.
        /// </summary>
        public SliderBehavior()
        {
            _sliderControlName = null;
            _posType = SliderPositionType.None;
            _step = 1;
            _stepAccelerationValue = 0;
            _stepAccelerationTime = 0;
            _stepCooldownTime = 0;
            _lastInputTime = 0;
            _accelerationStartTime = 0;
        }

        #region Behaviour Methods

        /// <summary>
        /// Pushes the current value into both the indicator and the slider control, then refreshes
        /// the legend, so the visuals match values set before creation. The value is passed as both
        /// current and previous, so no change is implied.
        /// </summary>
        public override bool OnCreate(object initParams)
        {
            UpdateCurrentProgress(_currentProgress, _currentProgress, _progressIndicatorName);
            UpdateCurrentProgress(_currentProgress, _currentProgress, _sliderControlName);
            UpdateCurrentLegend();
            return false;
        }

        public override void OnFocusedChanged(bool oldFocus, bool newFocus)
        {
            // The focus event is posted only when focus is gained; losing focus goes straight to
            // the base handler.
            if (newFocus == true)
            {
                IEventService eventService = GameServices<IEventService>.GetService();
                eventService.PostEvent(UILibEvents.Slider_FocusedChanged, this, new FocusedChangedEventArgs(Owner as UIContainer, newFocus));
            }
            base.OnFocusedChanged(oldFocus, newFocus);
        }

        #endregion

        #region Properties

        public string SliderControlName
        {
            get { return _sliderControlName; }
            // The named control is refreshed at once only when an owner exists; before that,
            // OnCreate does the refresh.
            set
            {
                _sliderControlName = value;
                OnSliderControlNameChanged(_sliderControlName);
            }
        }

        public SliderPositionType PositionType
        {
            get { return _posType; }
            // A new axis takes effect for the next input, and the slider control is redrawn now if
            // there is an owner.
            set
            {
                _posType = value;
                OnSliderPositionTypeChanged(_posType);
            }
        }

        public int SliderStep
        {
            get { return _step; }
            // There is no check on this value. A step of 0 means only the acceleration offset
            // moves the value, and a negative step reverses the direction of the base step.
            set
            {
                _step = value; 
            }
        }

        /// <summary>
        /// This is the length of one acceleration stage, in the units of game time. A value of 0
        /// disables acceleration.
        /// </summary>
        public float StepAccelerationTime
        {
            get { return _stepAccelerationTime; }
            set { _stepAccelerationTime = value; }
        }

        /// <summary>
        /// This amount is added to each step for every completed acceleration stage.
        /// </summary>
        public long StepAccelerationValue
        {
            get { return _stepAccelerationValue; }
            set { _stepAccelerationValue = value; }
        }

        /// <summary>
        /// An input that comes this long or longer after the previous one restarts acceleration.
        /// </summary>
        public float StepCooldownTime
        {
            get { return _stepCooldownTime; }
            set { _stepCooldownTime = value; }
        }

        #endregion

        #region Protected Methods

        protected virtual void OnSliderControlNameChanged(string newName)
        {
            if (Owner != null)
            {
                UpdateCurrentProgress(_currentProgress, _currentProgress, _sliderControlName);
            }
        }

        protected virtual void OnSliderPositionTypeChanged(SliderPositionType newType)
        {
            if (Owner != null)
            {
                UpdateCurrentProgress(_currentProgress, _currentProgress, _sliderControlName);
            }
        }

        /// <summary>
        /// Nothing happens while there is no owner. The selection event is posted only when the
        /// value actually differs, but the indicator, slider control and legend are refreshed
        /// either way.
        /// </summary>
        protected override void OnCurrentProgressChanged(long currentProgress, long prevProgress)
        {
            if (Owner != null)
            {
                if (prevProgress != currentProgress)
                {
                    SelectionChangedEventArgs changedArgs = new SelectionChangedEventArgs(Owner as UIContainer, currentProgress, prevProgress);
                    IEventService eventService = GameServices<IEventService>.GetService();
                    eventService.PostEvent(UILibEvents.Slider_SelectionChanged, this, changedArgs);
                }

                UpdateCurrentProgress(currentProgress, prevProgress, _progressIndicatorName);
                UpdateCurrentProgress(currentProgress, prevProgress, _sliderControlName);
                UpdateCurrentLegend();
            }
        }

        /// <summary>
        /// Returns the extra amount for this input and records the input time. For example, with
        /// cooldown 0.3, stage 0.5 and value 2, inputs at 10.0, 10.2, 10.4 and 10.6 give offsets 0,
        /// 0, 0 and 2. The input at 10.0 starts the run, and at 10.6 one whole stage has passed
        /// (0.6 / 0.5 truncates to 1), so that step becomes 1 + 2 = 3.
        /// </summary>
        protected long UpdateStepAcceleration()
        {
            IGameTimeService gameTime = GameServices<IGameTimeService>.GetService();
            float currentTime = gameTime.GetCurrentGameTimeFloat();

            long valueOffset = 0;

            // When the gap is at or above the cooldown, this input starts a new run and gets no
            // bonus.
            if ((currentTime - _lastInputTime) >= _stepCooldownTime)
            {
                _accelerationStartTime = currentTime;
            }
            else
            {
                // This counts whole stages since the run began. The cast truncates, so a partial
                // stage adds nothing, and a zero stage length yields no acceleration rather than a
                // division by zero.
                long acceleration = (_stepAccelerationTime != 0) ? (long)((currentTime - _accelerationStartTime) / _stepAccelerationTime) : 0;
                valueOffset = acceleration * _stepAccelerationValue;
            }

            // The time is recorded on every call, so inputs spaced closer than the cooldown keep
            // extending the same run.
            _lastInputTime = currentTime;
            return valueOffset;
        }

        #endregion

        #region InputEvents

        /// <summary>
        /// Handles up on the D-pad or keyboard, for vertical sliders only. The args must be
        /// InputDeviceEventArgs, or the cast throws InvalidCastException.
        /// </summary>
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.GamePad_PadUp)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.KB_Up)]
        protected virtual bool OnButtonUp(EventID eventID, EventComponentArgs args)
        {
            InputDeviceEventArgs inputArgs = (InputDeviceEventArgs)args;

            StickInputContext buttonInputContext = inputArgs.Context as StickInputContext;
            // Button presses carry no stick context, so one is built from the action ID. KB_Up
            // gives value (0,1) with previous (0,0), which passes every Y test below.
            if (buttonInputContext == null)
                buttonInputContext = SimulateInputContext(inputArgs.ActionID);

            // A step happens only while Y is positive, was not negative before and has not fallen.
            // A stick moving from 0.4 to 0.7 steps, but one easing back from 0.7 to 0.5 does not.
            // The acceleration timer is updated only when a step is taken.
            if (SliderPositionType.Vertical == _posType &&
                buttonInputContext.Value.Y >= buttonInputContext.PrevValue.Y && buttonInputContext.Value.Y > 0 &&
                buttonInputContext.PrevValue.Y >= 0 && CanProcessInput())
            {
                long valueOffset = UpdateStepAcceleration();
                CurrentProgress += _step + valueOffset;
                // True marks the event as handled. False reports that this slider did not handle
                // it.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors OnButtonUp for downward input. It needs a Y that is negative, was not positive
        /// before and is not rising, and it subtracts the step.
        /// </summary>
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.GamePad_PadDown)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.KB_Down)]
        protected virtual bool OnButtonDown(EventID eventID, EventComponentArgs args)
        {
            InputDeviceEventArgs inputArgs = (InputDeviceEventArgs)args;

            StickInputContext buttonInputContext = inputArgs.Context as StickInputContext;
            if (buttonInputContext == null)
                buttonInputContext = SimulateInputContext(inputArgs.ActionID);

            if (SliderPositionType.Vertical == _posType &&
                buttonInputContext.Value.Y <= buttonInputContext.PrevValue.Y && buttonInputContext.Value.Y < 0 &&
                buttonInputContext.PrevValue.Y <= 0 && CanProcessInput())
            {
                long valueOffset = UpdateStepAcceleration();
                CurrentProgress -= _step + valueOffset;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors OnButtonRight for horizontal sliders. It needs an X that is negative, was not
        /// positive before and is not rising, and it subtracts the step.
        /// </summary>
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.KB_Left)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.GamePad_PadLeft)]
        protected virtual bool OnButtonLeft(EventID eventID, EventComponentArgs args)
        {
            InputDeviceEventArgs inputArgs = (InputDeviceEventArgs)args;

            StickInputContext buttonInputContext = inputArgs.Context as StickInputContext;
            if (buttonInputContext == null)
                buttonInputContext = SimulateInputContext(inputArgs.ActionID);

            if (SliderPositionType.Horizontal == _posType &&
                buttonInputContext.Value.X <= buttonInputContext.PrevValue.X && buttonInputContext.Value.X < 0 &&
                buttonInputContext.PrevValue.X <= 0 && CanProcessInput())
            {
                long valueOffset = UpdateStepAcceleration();
                CurrentProgress -= _step + valueOffset;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles right on the D-pad or keyboard, for horizontal sliders only. A simulated (1,0)
        /// from (0,0) passes the tests and adds the step.
        /// </summary>
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.GamePad_PadRight)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.KB_Right)]
        protected virtual bool OnButtonRight(EventID eventID, EventComponentArgs args)
        {
            InputDeviceEventArgs inputArgs = (InputDeviceEventArgs)args;

            StickInputContext buttonInputContext = inputArgs.Context as StickInputContext;
            if (buttonInputContext == null)
                buttonInputContext = SimulateInputContext(inputArgs.ActionID);

            if (SliderPositionType.Horizontal == _posType &&
                buttonInputContext.Value.X >= buttonInputContext.PrevValue.X && buttonInputContext.Value.X > 0 &&
                buttonInputContext.PrevValue.X >= 0 && CanProcessInput())
            {
                long valueOffset = UpdateStepAcceleration();
                CurrentProgress += _step + valueOffset;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles left-stick motion for either axis, and at most one branch fires per event. The
        /// same trend rules as the button handlers apply: for example, X going from 0.3 to 0.6 on a
        /// horizontal slider adds a step, while X going from 0.6 to 0.3 adds nothing.
        /// </summary>
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickMoving", InputActionID.GamePad_LeftStickPosition)]
        protected virtual bool OnLeftStickMoved(EventID eventID, EventComponentArgs args)
        {
            InputDeviceEventArgs inputArgs = (InputDeviceEventArgs)args;

            StickInputContext buttonInputContext = inputArgs.Context as StickInputContext;
            // The direction from StickDirectionHelper must agree with the sign tests below for any
            // branch to fire.
            StickDirection stickDirection = StickDirectionHelper.GetDirection(buttonInputContext.Value, buttonInputContext.PrevValue);

            bool inputProcessed = false;

            if (CanProcessInput())
            {
                // The acceleration timing is updated for every stick event while input is allowed,
                // even when no branch matches. A stick that moves without stepping still counts as
                // input for the cooldown.
                long valueOffset = UpdateStepAcceleration();

                if (stickDirection == StickDirection.Left &&
                    buttonInputContext.Value.X <= buttonInputContext.PrevValue.X && buttonInputContext.Value.X < 0 &&
                    buttonInputContext.PrevValue.X <= 0 && SliderPositionType.Horizontal == _posType)
                {
                    CurrentProgress -= _step + valueOffset;
                    inputProcessed = true;
                }
                else if (stickDirection == StickDirection.Right &&
                        buttonInputContext.Value.X >= buttonInputContext.PrevValue.X && buttonInputContext.Value.X > 0 &&
                        buttonInputContext.PrevValue.X >= 0 && SliderPositionType.Horizontal == _posType)
                {
                    CurrentProgress += _step + valueOffset;
                    inputProcessed = true;
                }
                else if (stickDirection == StickDirection.Up &&
                        buttonInputContext.Value.Y >= buttonInputContext.PrevValue.Y && buttonInputContext.Value.Y > 0 &&
                        buttonInputContext.PrevValue.Y >= 0 && SliderPositionType.Vertical == _posType)
                {
                    CurrentProgress += _step + valueOffset;
                    inputProcessed = true;
                }
                else if (stickDirection == StickDirection.Down &&
                        buttonInputContext.Value.Y <= buttonInputContext.PrevValue.Y && buttonInputContext.Value.Y < 0 &&
                        buttonInputContext.PrevValue.Y <= 0 && SliderPositionType.Vertical == _posType)
                {
                    CurrentProgress -= _step + valueOffset;
                    inputProcessed = true;
                }
            }

            return inputProcessed;
        }

        /// <summary>
        /// Builds a unit stick vector with a zero previous value for each of the eight directional
        /// action IDs, pairing keyboard and D-pad IDs. Any other ID yields null.
        /// </summary>
        protected StickInputContext SimulateInputContext(InputActionID actionID)
        {
            StickInputContext context = null;
            if (InputActionID.GamePad_PadRight == actionID ||
                InputActionID.KB_Right == actionID)
            {
                context = new StickInputContext(new Vector2(1, 0), new Vector2(0, 0));
            }
            else if (InputActionID.GamePad_PadLeft == actionID ||
                     InputActionID.KB_Left == actionID)
            {
                context = new StickInputContext(new Vector2(-1, 0), new Vector2(0, 0));
            }
            else if (InputActionID.GamePad_PadDown == actionID ||
                     InputActionID.KB_Down == actionID)
            {
                context = new StickInputContext(new Vector2(0, -1), new Vector2(0, 0));
            }
            else if (InputActionID.GamePad_PadUp == actionID ||
                     InputActionID.KB_Up == actionID)
            {
                context = new StickInputContext(new Vector2(0, 1), new Vector2(0, 0));
            }

            return context;
        }

        #endregion

        /// <summary>
        /// Registers each input handler under a name string equal to its method name.
        /// </summary>
        protected override void OnRegisterDelegates()
        {
            RegisterDelegate("OnButtonUp", new EventHandlerDelegate(OnButtonUp));
            RegisterDelegate("OnButtonDown", new EventHandlerDelegate(OnButtonDown));
            RegisterDelegate("OnButtonLeft", new EventHandlerDelegate(OnButtonLeft));
            RegisterDelegate("OnButtonRight", new EventHandlerDelegate(OnButtonRight));
            RegisterDelegate("OnLeftStickMoved", new EventHandlerDelegate(OnLeftStickMoved));
        }

        /// <summary>
        /// Input is accepted only when the owner is a UIElement that is focused or set to take
        /// input while unfocused.
        /// </summary>
        protected bool CanProcessInput()
        {
            UIElement element = Owner as UIElement;
            return element != null && (element.Focused || element.UnfocusedInput);
        }

        #region Properties

        /// <summary>
        /// Values are unboxed with direct casts, so each must be boxed as the exact type. For
        /// example, an int passed for StepAccelerationValue (a long), or a double for either time
        /// (a float), throws InvalidCastException. Unknown names go to the base class.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "SliderControlName":
                    SliderControlName = (string)propValue;
                    break;
                case "PositionType":
                    PositionType = (SliderPositionType)propValue;
                    break;
                case "SliderStep":
                    SliderStep = (int)propValue;
                    break;
                case "StepAccelerationTime":
                    StepAccelerationTime = (float)propValue;
                    break;
                case "StepAccelerationValue":
                    StepAccelerationValue = (long)propValue;
                    break;
                case "StepCooldownTime":
                    StepCooldownTime = (float)propValue;
                    break;
                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        /// <summary>
        /// Mirrors SetProperty: it returns boxed values and defers unknown names to the base class.
        /// </summary>
        public override object GetProperty(string propName)
        {
            object propValue;
            switch (propName)
            {
                case "SliderControlName":
                    propValue = SliderControlName;
                    break;
                case "PositionType":
                    propValue = PositionType;
                    break;
                case "SliderStep":
                    propValue = SliderStep;
                    break;
                case "StepAccelerationTime":
                    propValue = StepAccelerationTime;
                    break;
                case "StepAccelerationValue":
                    propValue = StepAccelerationValue;
                    break;
                case "StepCooldownTime":
                    propValue = StepCooldownTime;
                    break;
                default:
                    propValue = base.GetProperty(propName);
                    break;
            }

            return propValue;
        }

        #endregion

        #region Members

        /// <summary>
        /// This is the name of the child control that shows the slider position; it is refreshed
        /// alongside the progress indicator.
        /// </summary>
        protected string _sliderControlName;
        protected SliderPositionType _posType;
        protected int _step;

        protected float _stepAccelerationTime;
        protected float _stepCooldownTime;
        protected long _stepAccelerationValue;

        /// <summary>
        /// Timing state for UpdateStepAcceleration, in game time units. Both values start at 0 and
        /// are shared by all input handlers.
        /// </summary>
        protected float _lastInputTime;
        protected float _accelerationStartTime;

        #endregion
    }
}
