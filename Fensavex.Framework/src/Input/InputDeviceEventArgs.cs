using Microsoft.Xna.Framework;

using Fensavex.Framework.Event;

namespace Fensavex.Framework.Input
{
    /// <summary>
    /// Event Args used by the input service.
    /// Provides button or stick value per user instance
    /// </summary>
    public class InputDeviceEventArgs : EventComponentArgs
    {
        PlayerIndex _playerIndex;
        InputActionID _inputActionID;
        /// <summary>
        /// May be null when the two-argument constructor is used; handlers must check before
        /// casting.
        /// </summary>
        object _context;

        /// <summary>
        /// Creates an args carrier instance
        /// </summary>
        /// <param name="playerIndex">which player indexed args</param>
        /// <param name="inputActionID">input action method is InputActionID</param>
        /// <param name="context">either retreived using GetState() method or by the other context</param>
        public InputDeviceEventArgs(PlayerIndex playerIndex, InputActionID inputActionID, object context)
        {
            _playerIndex = playerIndex;
            _context = context;
            _inputActionID = inputActionID;
        }

        /// <summary>
        /// Creates an args carrier instance
        /// </summary>
        /// <param name="playerIndex">which player indexed args</param>
        /// <param name="inputActionID">input action method is InputActionID</param>
        public InputDeviceEventArgs(PlayerIndex playerIndex, InputActionID inputActionID)
        {
            _playerIndex = playerIndex;
            _context = null;
            _inputActionID = inputActionID;
        }

        /// <summary>
        /// Quicly returns player index which owns the input device context
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        /// <summary>
        /// wich input device actor ocurred
        /// </summary>
        public InputActionID ActionID
        {
            get { return _inputActionID; }
        }

        /// <summary>
        /// the button (or stick) context of the input - get the according state and either
        /// extract the button pressed state, or the stick data (GamePadState, MouseState, etc.)
        /// </summary>
        public object Context
        {
            get { return _context; }
        }
    }
}
