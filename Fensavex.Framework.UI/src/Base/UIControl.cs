/*
 * Base for focusable, navigable UI controls. User input is admitted only while the control is
 * enabled and either focused or flagged to take unfocused input. Changes to focus, enabled state,
 * navigation links, triggers and the indicator name are passed to every component implementing
 * IControlHandler, so attached components can react. Trigger input is matched against the Triggers
 * array, wrapped in ControlTriggerArgs and offered to those components in order until one accepts
 * it. Directional input moves focus along the NavUp, NavDown, NavLeft and NavRight links, and
 * focus or enabled changes replay one of four animations on an indicator child.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using GarageGames.Torque.Core;
using Fensavex.Framework.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Serialization;

namespace Fensavex.Framework.UI.Base
{
    public class UIControl : UIContainer
    {
        /// <summary>
        /// The four animation names for the focus indicator; UpdateFocusStateIndicator picks one
        /// from the Focused and Enabled pair.
        /// </summary>
        protected static readonly string FocusedEnabledStart = "FocusedEnabled";
        protected static readonly string FocusedDisabledStart = "FocusedDisabled";
        protected static readonly string NormalEnabledStart = "NormalEnabled";
        protected static readonly string NormalDisabledStart = "NormalDisabled";

        /// <summary>
        /// Together these three flags gate user input through CanProcessInput: input passes only
        /// when enabled and either focused or _unfocusedInput is set.
        /// </summary>
        protected bool _focused;
        protected bool _enabled;
        protected bool _unfocusedInput;
        protected UIControl _navUp;
        protected UIControl _navDown;
        protected UIControl _navRight;
        protected UIControl _navLeft;
        /// <summary>
        /// Each entry pairs an event ID with an input action ID; Press uses only entry 0, while
        /// OnTriggerHandler searches the whole array.
        /// </summary>
        protected TriggerEventContext[] _triggers;
        /// <summary>
        /// Name of the child, or of this control itself, whose animation shows focus and enabled
        /// state; null turns the indicator off.
        /// </summary>
        protected string _focusStateIndicator;

        /// <summary>
        /// The control starts unfocused and disabled, so CanProcessInput is false and no user input
        /// reaches it until Enabled is set true.
        /// </summary>
        public UIControl()
        {
            _focused = false;
            _enabled = false;
            _unfocusedInput = false;
            _navUp = null;
            _navDown = null;
            _navLeft = null;
            _navRight = null;
            _triggers = null;
            _focusStateIndicator = null;
        }

        /// <summary>
        /// Fires the control's trigger from code and returns whether a component handled it. Unlike
        /// OnTriggerHandler it does not consult CanProcessInput, so it also works on unfocused or
        /// disabled controls.
        /// </summary>
        public bool Press(PlayerIndex playerIndex)
        {
            EventID eventID;
            InputActionID actionID;
            // Reuses the first trigger's event and action, so components see the same IDs as a
            // real press; with no triggers it reports a simulated-input event and a default action
            // ID.
            if (Triggers != null && Triggers.Length > 0)
            {
                eventID = Triggers[0].EventID;
                actionID = Triggers[0].ActionID;
            }
            else
            {
                eventID = InputEvent.Input_Simulate;
                actionID = default(InputActionID);
            }
            ControlTriggerArgs triggerArgs = new ControlTriggerArgs(this, eventID, actionID, playerIndex);
            return OnTrigger(eventID, triggerArgs);
        }

        #region Implementation of Setters and Getters for Properties

        public bool Focused
        {
            get { return _focused; }
            // The field is written before the hook runs, so UpdateFocusStateIndicator reads the
            // new state. The hook also fires when the same value is assigned again, so handlers
            // must compare old and new themselves.
            set
            {
                bool oldFocus = _focused;
                _focused = value;
                OnFocusedChanged(oldFocus, _focused);
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            // Same order as Focused: store first, then notify, even when the value is unchanged.
            set
            {
                bool oldEnabled = _enabled;
                _enabled = value;
                OnEnabledChanged(oldEnabled, _enabled);
            }
        }

        public bool UnfocusedInput
        {
            get { return _unfocusedInput; }
            // Unlike Focused and Enabled, this setter and the navigation and trigger setters
            // notify before storing, so during the hook the field still holds the old value.
            set
            {
                OnUnfocusedInputChanged(_unfocusedInput, value);
                _unfocusedInput = value;
            }
        }

        public UIControl NavUp
        {
            get { return _navUp; }
            set
            {
                OnNavUpChanged(_navUp, value);
                _navUp = value;
            }

        }

        public UIControl NavDown
        {
            get { return _navDown; }
            set
            {
                OnNavDownChanged(_navDown, value);
                _navDown = value;
            }
        }

        public UIControl NavLeft
        {
            get { return _navLeft; }
            set
            {
                OnNavLeftChanged(_navLeft, value);
                _navLeft = value;
            }
        }

        public UIControl NavRight
        {
            get { return _navRight; }
            set
            {
                OnNavRightChanged(_navRight, value);
                _navRight = value;
            }
        }

        public TriggerEventContext[] Triggers
        {
            get { return _triggers; }
            set
            {
                OnTriggerChanged(_triggers, value);
                _triggers = value;
            }
        }

        public string FocusStateIndicatorName
        {
            get
            {
                return _focusStateIndicator;
            }
            set
            {
                _focusStateIndicator = value;
                OnFocusStateIndicatorNameChanged(_focusStateIndicator);
            }
        }

        #endregion

        #region Virtual Methods for setting props

        /// <summary>
        /// Refreshes the indicator animation, then forwards the change to every IControlHandler
        /// component in component order; components of other types are skipped.
        /// </summary>
        protected virtual void OnFocusedChanged(bool oldFocus, bool newFocus)
        {
            UpdateFocusStateIndicator(_focusStateIndicator);
            if(HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnFocusedChanged(oldFocus, newFocus);
                    }
                }
            }
        }

        protected virtual void OnEnabledChanged(bool oldEnabled, bool newEnabled)
        {
            UpdateFocusStateIndicator(_focusStateIndicator);
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnEnabledChanged(oldEnabled, newEnabled);
                    }
                }
            }
        }

        /// <summary>
        /// Only forwards to handlers, because the indicator depends on focus and enabled state
        /// alone.
        /// </summary>
        protected virtual void OnUnfocusedInputChanged(bool oldUnfocusedInput, bool newUnfocusedInput)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnUnfocusedInputChanged(oldUnfocusedInput, newUnfocusedInput);
                    }
                }
            }
        }

        /// <summary>
        /// Link changes are only forwarded; the property setter stores the new link after this
        /// returns.
        /// </summary>
        protected virtual void OnNavUpChanged(UIControl oldNavUp, UIControl newNavUp)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnNavUpChanged(oldNavUp, newNavUp);
                    }
                }
            }
        }

        protected virtual void OnNavDownChanged(UIControl oldNavDown, UIControl newNavDown)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnNavDownChanged(oldNavDown, newNavDown);
                    }
                }
            }
        }

        protected virtual void OnNavLeftChanged(UIControl oldNavLeft, UIControl newNavLeft)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnNavLeftChanged(oldNavLeft, newNavLeft);
                    }
                }
            }
        }

        protected virtual void OnNavRightChanged(UIControl oldNavRight, UIControl newNavRight)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnNavRightChanged(oldNavRight, newNavRight);
                    }
                }
            }
        }

        protected virtual void OnTriggerChanged(TriggerEventContext[] oldTrigger, TriggerEventContext[] newTrigger)
        {
            if(HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IControlHandler handler = component as IControlHandler;
                    if (handler != null)
                    {
                        handler.OnTriggerChanged(oldTrigger , newTrigger );
                    }
                }
            }
        }

        /// <summary>
        /// Applies the new name at once, so the newly named indicator starts the animation for the
        /// current state.
        /// </summary>
        protected virtual void OnFocusStateIndicatorNameChanged(string focusStateIndicator)
        {
            UpdateFocusStateIndicator(focusStateIndicator);
        }
        #endregion


        #region Event Handlers
        /// <summary>
        /// Shared handler for each device event that can act as a trigger. It returns true only
        /// when a trigger entry matches both the event ID and the event's action ID, input is
        /// allowed, and a component accepts the trigger; the first matching entry decides the
        /// result.
        /// </summary>
        [HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed")]
        [HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftTriggerMoved")]
        [HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_RightTriggerMoved")]
        [HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed")]
        [HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Mouse_ButtonPressed")]
        protected virtual bool OnTriggerHandler(EventID eventID, EventComponentArgs args)
        {
            // Events without InputDeviceEventArgs, and controls with no triggers, are never
            // handled here.
            InputDeviceEventArgs eventArgs = args as InputDeviceEventArgs;
            if (eventArgs != null && Triggers != null)
            {
                for (int index = 0; index < Triggers.Length; ++index)
                {
                    if (Triggers[index].EventID == eventID && Triggers[index].ActionID == eventArgs.ActionID && CanProcessInput())
                    {
                        // The args carry the matched trigger's IDs and the player who produced the
                        // input, so components can tell which player pressed.
                        ControlTriggerArgs triggerArgs = new ControlTriggerArgs(this, Triggers[index].EventID, Triggers[index].ActionID, eventArgs.PlayerIndex);
                        return OnTrigger(eventID, triggerArgs);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each directional handler maps D-pad, left stick and arrow key input to one navigation
        /// link; TryChangeFocus declines when input is not allowed or the link is null.
        /// </summary>
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.ActionDPadUp)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickDirectionChanged", InputActionID.ActionLeftStickUp)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.ActionKeyUp)]
        protected virtual bool OnChangeFocusUpHandler(EventID eventID, EventComponentArgs args)
        {
            return TryChangeFocus(_navUp, ChangeFocusContext.NavUp);
        }

        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.ActionDPadDown)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.ActionKeyDown)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickDirectionChanged", InputActionID.ActionLeftStickDown)]
        protected virtual bool OnChangeFocusDownHandler(EventID eventID, EventComponentArgs args)
        {
            return TryChangeFocus(_navDown, ChangeFocusContext.NavDown);
        }

        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickDirectionChanged", InputActionID.ActionLeftStickLeft)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.ActionDPadLeft)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.ActionKeyLeft)]
        protected virtual bool OnChangeFocusLeftHandler(EventID eventID, EventComponentArgs args)
        {
            return TryChangeFocus(_navLeft, ChangeFocusContext.NavLeft);
        }

        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickDirectionChanged", InputActionID.ActionLeftStickRight)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed", InputActionID.ActionDPadRight)]
        [HandleInputEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed", InputActionID.ActionKeyRight)]
        protected virtual bool OnChangeFocusRightHandler(EventID eventID, EventComponentArgs args)
        {
            return TryChangeFocus(_navRight, ChangeFocusContext.NavRight);
        }

        /// <summary>
        /// Refreshes the indicator when Control_UpdateFocus arrives, such as the one OnCreate
        /// posts, and returns false in every case.
        /// </summary>
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Control_UpdateFocus")]
        protected bool OnUpdateFocus(EventID eventID, EventComponentArgs args)
        {
            UpdateFocusStateIndicator(_focusStateIndicator);
            return false;
        }

        #endregion

        /// <summary>
        /// Posts Control_UpdateFocus targeting this control before base creation, so the indicator
        /// is matched to the initial Focused and Enabled values once that event is handled.
        /// </summary>
        public override bool OnCreate(object initParams)
        {
            IEventService eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));
            eventService.PostEvent(UILibEvents.Control_UpdateFocus, this, new UITargetEventArgs(this));

            return base.OnCreate(initParams);
        }

        /// <summary>
        /// User input events reach the base dispatcher only when CanProcessInput allows it; all
        /// other events always pass through.
        /// </summary>
        public override bool ProcessEvent(EventID eventID, EventComponentArgs eventArgs)
        {
            bool processed = false;
            if (InputEvent.IsUserInputEvent(eventID))
            {
                if (CanProcessInput())
                    processed = base.ProcessEvent(eventID, eventArgs);
            }
            else
                processed = base.ProcessEvent(eventID, eventArgs);
            return processed;
        }

        /// <summary>
        /// Moves focus from this control to nextControl: this control is unfocused first, then the
        /// target is focused, each through its own OnFocusChanged. Example: with A.NavDown = B and
        /// A focused and enabled, pressing down sets A.Focused false, then B.Focused true, and
        /// returns true. A null link or blocked input returns false and leaves focus as it was. The
        /// target's Enabled flag is not checked.
        /// </summary>
        protected virtual bool TryChangeFocus(UIControl nextControl, ChangeFocusContext changeContext)
        {
            if (CanProcessInput() && nextControl != null)
            {
                OnFocusChanged(nextControl, false, changeContext);
                nextControl.OnFocusChanged(this, true, changeContext);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Offers the trigger to IControlHandler components in component order and stops at the
        /// first one that returns true; false means no component accepted it.
        /// </summary>
        protected virtual bool OnTrigger(EventID eventID, ControlTriggerArgs args)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    //send all trigger events to components base on eventID.
                    IControlHandler handler = component as IControlHandler;

                    if (handler != null)
                    {
                        if (handler.OnTrigger(eventID, args))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The base version only sets Focused and reports success; focusChanger and changeContext
        /// are there for overrides.
        /// </summary>
        public virtual bool OnFocusChanged(UIControl focusChanger, bool focused, ChangeFocusContext changeContext)
        {
            Focused = focused;
            return true;
        }

        /// <summary>
        /// Binds each handler under its own method name, then runs the base registration.
        /// </summary>
        protected override void OnRegisterDelegates()
        {
            RegisterDelegate("OnTriggerHandler", new EventHandlerDelegate(OnTriggerHandler));
            RegisterDelegate("OnChangeFocusUpHandler", new EventHandlerDelegate(OnChangeFocusUpHandler));
            RegisterDelegate("OnChangeFocusDownHandler", new EventHandlerDelegate(OnChangeFocusDownHandler));
            RegisterDelegate("OnChangeFocusLeftHandler", new EventHandlerDelegate(OnChangeFocusLeftHandler));
            RegisterDelegate("OnChangeFocusRightHandler", new EventHandlerDelegate(OnChangeFocusRightHandler));
            RegisterDelegate("OnUpdateFocus", new EventHandlerDelegate(OnUpdateFocus));
            base.OnRegisterDelegates();
        }

        /// <summary>
        /// Example: enabled and unfocused with UnfocusedInput false gives false; the same with
        /// UnfocusedInput true gives true; disabled gives false whatever the other two flags are.
        /// </summary>
        protected virtual bool CanProcessInput()
        {
            return (_focused || _unfocusedInput) && _enabled;
        }

        /// <summary>
        /// Looks up the indicator among children by name and falls back to this control when its
        /// own name matches. It then replays the animation for the current pair, e.g. focused but
        /// disabled plays FocusedDisabled. A null name, or a name that matches nothing, leaves
        /// animations untouched.
        /// </summary>
        protected virtual void UpdateFocusStateIndicator(string indicatorName)
        {
            if (indicatorName != null)
            {
                UIContainer indicator = FindChildByName(indicatorName);
                if (indicator == null && Name == indicatorName)
                    indicator = this;
                if (indicator != null)
                {
                    string prefix = null;
                    if (Focused)
                        prefix = Enabled ? FocusedEnabledStart : FocusedDisabledStart;
                    else
                        prefix = Enabled ? NormalEnabledStart : NormalDisabledStart;

                    if(prefix != null)
                        indicator.PlayAnimation(prefix, true);
                }
            }
        }
        #region FieldManipulation

        /// <summary>
        /// Property read by string name; unknown names go to the base class.
        /// </summary>
        public override object GetProperty(string propName)
        {
            switch (propName)
            {
                case "Focused":
                    return Focused;

                case "Enabled":
                    return Enabled;

                case "UnfocusedInput":
                    return UnfocusedInput;

                case "NavUp":
                    return NavUp;

                case "NavDown":
                    return NavDown;

                case "NavLeft":
                    return NavLeft;

                case "NavRight":
                    return NavRight;

                case "Triggers":
                    return Triggers;

                case "FocusStateIndicatorName":
                    return FocusStateIndicatorName;

                default:
                    return base.GetProperty(propName);
            }
        }

        /// <summary>
        /// Assignments go through the public properties, so every change hook and indicator update
        /// runs as if the value were set in code. Values are cast directly, so each must already
        /// have the property's type.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "Focused":
                    this.Focused = (bool)propValue;
                    break;

                case "Enabled":
                    this.Enabled = (bool)propValue;
                    break;

                case "UnfocusedInput":
                    this.UnfocusedInput = (bool)propValue;
                    break;

                case "NavUp":
                    this.NavUp = (UIControl)propValue;
                    break;

                case "NavDown":
                    this.NavDown = (UIControl)propValue;
                    break;

                case "NavLeft":
                    this.NavLeft = (UIControl)propValue;
                    break;

                case "NavRight":
                    this.NavRight = (UIControl)propValue;
                    break;

                case "Triggers":
                    this.Triggers = (TriggerEventContext[])propValue;
                    break;

                case "FocusStateIndicatorName":
                    this.FocusStateIndicatorName = (string)propValue;
                    break;

                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        #endregion
    }
}
