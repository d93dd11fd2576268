using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Input
{
    /// <summary>
    /// Used as context for controllers having two axes.
    /// Provides the current value, and the previous value,
    /// to provide means for detecting stick change,
    /// and direction
    /// </summary>
    public class StickInputContext
    {
        Vector2 _stickValue;
        Vector2 _prevStickValue;

        /// <summary>
        /// Creates stick data carrier
        /// </summary>
        /// <param name="stickValue">current value</param>
        /// <param name="prevStickValue">value before</param>
        public StickInputContext(Vector2 stickValue, Vector2 prevStickValue)
        {
            _stickValue = stickValue;
            _prevStickValue = prevStickValue;
        }

        /// <summary>
        /// strick current value
        /// </summary>
        public Vector2 Value
        {
            get { return _stickValue; }
        }

        /// <summary>
        /// stick value previous to current one
        /// </summary>
        public Vector2 PrevValue
        {
            get { return _prevStickValue; }
        }
    }

    /// <summary>
    /// Position is absolute and Delta is the change since the last known position, both kept as
    /// float vectors.
    /// </summary>
    public struct MouseMoveContext
    {
        private Vector2 _mousePos, _deltaPos;

        /// <summary>
        /// Integer coordinates are turned into Vector2 so callers get the same type the stick
        /// contexts use.
        /// </summary>
        public MouseMoveContext(int x, int y, int deltaX, int deltaY)
        {
            _mousePos = new Vector2(x, y);
            _deltaPos = new Vector2(deltaX, deltaY);
        }

        public Vector2 Position
        {
            get { return _mousePos; }
        }

        public Vector2 Delta
        {
            get { return _deltaPos; }
        }
    }
}
