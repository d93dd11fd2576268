using Fensavex.Framework.Event;

namespace Fensavex.Framework.Input
{
    /// <summary>
    /// Categorizes all input events, and provides means for interpreting them easily
    /// </summary>
    [EventIDAttribute]
    public class InputEvent
    {
        /// <summary>
        /// Used when a controller is plugged in or is unplugged
        /// </summary>
        public static EventID Input_DeviceConnectionChanged;

        /// <summary>
        /// Used when a user mask is changed, one user mask is enabled and another was disabled (switched)
        /// </summary>
        public static EventID Input_UserMaskChanged;

        /// <summary>
        /// Used as a solution for automatic input scripting, (Hard-Coded)
        /// </summary>
        public static EventID Input_Simulate;

        #region GamePad

        /// <summary>
        /// These events are to be distributed by the input service,
        /// and handled by players and other handlrs.
        /// BackButtonPressing is distibuted even if no button is pressed.
        /// </summary>
        public static EventID GamePad_ButtonPressed;

        /// <summary>
        /// Distributed while button is pressing, with the app update rate
        /// </summary>
        public static EventID GamePad_ButtonPressing;

        /// <summary>
        /// Distributed when a certian button is released after it was pressed
        /// </summary>
        public static EventID GamePad_ButtonReleased;
        
        /// <summary>
        /// Distributed while the right stick is moving, with the app update rate
        /// </summary>
        public static EventID GamePad_RightStickMoved;

        /// <summary>
        /// Distributed while the left stick is moving, with the app update rate
        /// </summary>
        public static EventID GamePad_LeftStickMoved;

        /// <summary>
        /// The stick moved to a new direction in relationship to the center
        /// i.e. One of Up, Down, Left, Right
        /// </summary>
        public static EventID GamePad_RightStickDirectionChanged;

        /// <summary>
        /// The stick moved to a new direction in relationship to the center
        /// i.e. One of Up, Down, Left, Right
        /// </summary>
        public static EventID GamePad_LeftStickDirectionChanged;

        /// <summary>
        /// The stick is not at an equibrium position.
        /// </summary>
        public static EventID GamePad_LeftStickMoving;

        /// <summary>
        /// The stick is not at an equibrium position.
        /// </summary>
        public static EventID GamePad_RightStickMoving;

        /// <summary>
        /// Distributed while left trigger is moving, with the app update rate
        /// </summary>
        public static EventID GamePad_LeftTriggerMoved;

        /// <summary>
        /// Distributed while the right trigger is moving, with the app update rate
        /// </summary>
        public static EventID GamePad_RightTriggerMoved;

        #endregion

        #region Keyboard

        /// <summary>
        /// These events are to be distributed by the input service,
        /// and handled by players and other handlrs.
        /// </summary>
        public static EventID Keyboard_ButtonPressed;

        /// <summary>
        /// Distributed while button is pressing, with the app update rate
        /// </summary>
        public static EventID Keyboard_ButtonPressing;

        /// <summary>
        /// Distributed when a certian button is released after it was pressed
        /// </summary>
        public static EventID Keyboard_ButtonReleased;

        #endregion

        #region Mouse

        /// <summary>
        /// These events are to be distributed by the input service,
        /// and handled by players and other handlrs.
        /// </summary>
        public static EventID Mouse_ButtonPressed;

        /// <summary>
        /// Distributed while button is pressing, with the app update rate
        /// </summary>
        public static EventID Mouse_ButtonPressing;

        /// <summary>
        /// Distributed when a certian button is released after it was pressed
        /// </summary>
        public static EventID Mouse_ButtonReleased;

        /// <summary>
        /// Scroll wheel was scrolled (up or down), gotta keep track of value changed
        /// per input event
        /// </summary>
        public static EventID Mouse_WheelScrolled;
        
        /// <summary>
        /// Curor has moved from its last known position
        /// </summary>
        public static EventID Mouse_Moved;
        
        #endregion

        /// <summary>
        /// Lists only events the input service sends; DeviceConnectionChanged, UserMaskChanged and
        /// Simulate return false.
        /// </summary>
        public static bool IsUserInputEvent(EventID eventID)
        {
            /// these are not all the user input events,
            /// just all the INPUT SERVICE events
            return (eventID == GamePad_ButtonPressed ||
                    eventID == GamePad_ButtonPressing ||
                    eventID == GamePad_ButtonReleased ||
                    eventID == GamePad_RightStickMoved ||
                    eventID == GamePad_LeftStickMoved ||
                    eventID == GamePad_RightStickDirectionChanged ||
                    eventID == GamePad_LeftStickDirectionChanged ||
                    eventID == GamePad_LeftStickMoving ||
                    eventID == GamePad_RightStickMoving ||
                    eventID == GamePad_LeftTriggerMoved ||
                    eventID == GamePad_RightTriggerMoved ||
                    eventID == Keyboard_ButtonPressed ||
                    eventID == Keyboard_ButtonPressing ||
                    eventID == Keyboard_ButtonReleased ||
                    eventID == Mouse_ButtonPressed ||
                    eventID == Mouse_ButtonPressing ||
                    eventID == Mouse_ButtonReleased ||
                    eventID == Mouse_WheelScrolled ||
                    eventID == Mouse_Moved);
        }
    }
}
