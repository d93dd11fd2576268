using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Input
{
    /// <summary>
    /// holds an unsigned variable, and is capable to indicate
    /// whether a certain devices (and its events) is accepted
    /// </summary>
    public class InputMask
    {
        uint _mask;

        static readonly uint SINGULARITY_MASK = 1;

        /// <summary>
        /// Creates an instance with maximum value (all inputs accepted)
        /// </summary>
        public InputMask()
        {
            // All bits are set, so every player index is accepted, and bits above the player range
            // are set as well.
            _mask = uint.MaxValue;
        }

        /// <summary>
        /// Create an instance of input maks
        /// </summary>
        /// <param name="initialValue">mask initial value</param>
        public InputMask(uint initialValue)
        {
            _mask = initialValue; 
        }

        /// <summary>
        /// Sets the requested state (either acceptable or not)
        /// for the given user id controller inputs
        /// </summary>
        /// <param name="playerIndex">player index</param>
        /// <param name="state">accept events ?</param>
        public void Set(PlayerIndex playerIndex, bool state)
        {
            // One bit per player index: index 0 is bit 0 (value 1), index 3 is bit 3 (value 8).
            uint controllerMask = (SINGULARITY_MASK << (int)playerIndex);
            if (state)
            {
                _mask |= controllerMask;
            }
            else
            {
                _mask &= ~controllerMask;
            }
        }

        /// <summary>
        /// Gets the inputs acceptance state for a a speicif user
        /// </summary>
        /// <param name="playerIndex">player index</param>
        /// <returns>true if acceptance status is up (controller inputs are acceptable), false otherwise</returns>
        public bool Get(PlayerIndex playerIndex)
        {
            uint controllerMask = (SINGULARITY_MASK << (int)playerIndex);
            // Only that player's bit is tested; the other bits do not affect the result.
            if ((controllerMask & _mask) > 0)
            {
                return true;
            }
            return false;
        }
    }
}
