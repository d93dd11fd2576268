using System;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Input
{
    /// <summary>
    /// Encapsulates methods for helping to calculate stricks (both, right and left) direction.
    /// </summary>
    public class StickDirectionHelper
    {
        /// <summary>
        /// Calculates direction of stick of one dimension,
        /// direction pointed by stick is calculated and pointed to stork-grid coordinates where:
        /// Up is +y, Right is +x - it is necessary to subtract the value of the Y axis if you wish to
        /// recieve Up in the literal sense
        /// Returns stick direction, if non-available returnsStickDirection.None
        /// </summary>
        /// <param name="currentValue">current stick value</param>
        /// <param name="prevValue">previous stick value</param>
        /// <returns>current stick direction</returns>
        public static StickDirection GetDirection(Vector2 currentValue, Vector2 prevValue)
        {
            StickDirection stickDirection = StickDirection.None;

            /// only the current position points somewhere; a stick released to (0,0) points nowhere,
            /// whatever its previous position was.
            bool directionAvailable = (currentValue.X != 0 || currentValue.Y != 0);
            if (directionAvailable)
            {
                /// Power comparison mechanism helps to detect the highest power factor between the two
                /// possible factors (if the angle is 45 degree, the conflict is solved by preffering X (event for -1) upon
                /// Y
                if (Math.Abs(currentValue.X) >= Math.Abs(currentValue.Y))
                {
                    stickDirection = (currentValue.X < 0) ? StickDirection.West :
                        StickDirection.East;
                }
                else
                {
                    stickDirection = (currentValue.Y < 0) ? StickDirection.South :
                        StickDirection.North;
                }
            }
            return stickDirection;
        }
    }
}
