using Microsoft.Xna.Framework.Input;

namespace Fensavex.Framework.Input
{
	/// <summary>
	/// Input action carried by input events. The keyboard posts its Keys value cast to this type,
	/// so keyboard actions are Keys values; gamepad and mouse actions lie above the Keys range.
	/// Names used for the same input have one value.
	/// </summary>
	public enum InputActionID
	{
		/// <summary>
		/// No action; equals Keys.None and default(InputActionID)
		/// </summary>
		GeneralInput_InvalidAction = (int)Keys.None,

		#region Keyboard
		ActionKeyUp = (int)Keys.Up,
		ActionKeyDown = (int)Keys.Down,
		ActionKeyLeft = (int)Keys.Left,
		ActionKeyRight = (int)Keys.Right,
		ActionKeyEnter = (int)Keys.Enter,

		KB_Up = ActionKeyUp,
		KB_Down = ActionKeyDown,
		KB_Left = ActionKeyLeft,
		KB_Right = ActionKeyRight,
		#endregion

		#region Gamepad
		Gamepad_A = 0x100,
		Gamepad_B,
		Gamepad_X,
		Gamepad_Y,
		Gamepad_Back,
		Gamepad_Start,
		Gamepad_LeftShoulder,
		Gamepad_RightShoulder,
		Gamepad_LeftTrigger,
		Gamepad_RightTrigger,
		Gamepad_DPadUp,
		Gamepad_DPadDown,
		Gamepad_DPadLeft,
		Gamepad_DPadRight,
		Gamepad_LeftStickMovement,
		Gamepad_RightStickMovement,
		// Direction of either stick, posted with the stick's DirectionChanged event
		Gamepad_LeftStickUp,
		Gamepad_LeftStickDown,
		Gamepad_LeftStickLeft,
		Gamepad_LeftStickRight,

		GamePad_PadUp = Gamepad_DPadUp,
		GamePad_PadDown = Gamepad_DPadDown,
		GamePad_PadLeft = Gamepad_DPadLeft,
		GamePad_PadRight = Gamepad_DPadRight,

		ActionDPadUp = Gamepad_DPadUp,
		ActionDPadDown = Gamepad_DPadDown,
		ActionDPadLeft = Gamepad_DPadLeft,
		ActionDPadRight = Gamepad_DPadRight,

		ActionLeftStickUp = Gamepad_LeftStickUp,
		ActionLeftStickDown = Gamepad_LeftStickDown,
		ActionLeftStickLeft = Gamepad_LeftStickLeft,
		ActionLeftStickRight = Gamepad_LeftStickRight,

		GamePad_LeftStickPosition = Gamepad_LeftStickMovement,
		#endregion

		#region Mouse
		Mouse_LeftButton = 0x200,
		Mouse_RightButton,
		Mouse_MiddleButton,
		Mouse_XButton1,
		Mouse_XButton2,
		Mouse_Wheel,
		Mouse_Movement,
		#endregion

		/// <summary>
		/// Device connection change
		/// </summary>
		GeneralInput_SystemNotification = 0x300
	}
}
