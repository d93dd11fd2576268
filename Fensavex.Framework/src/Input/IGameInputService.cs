using System;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Input
{
	/// <summary>
	/// Settings of the input service, which posts gamepad, keyboard and mouse events.
	/// </summary>
	public interface IGameInputService
	{
		/// <summary>
		/// Players whose input is accepted
		/// </summary>
		InputMask InputMask { get; }

		bool UseGamePad { get; set; }

		bool UseKeyboard { get; set; }

		bool UseMouse { get; set; }

		/// <summary>
		/// Rumble the player's gamepad for the duration; false if it is not connected
		/// </summary>
		bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor, TimeSpan duration);
	}
}
