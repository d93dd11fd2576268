using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Provides access to the time, so any game component can works with actual
    /// game time without creating new, e.g. for fx animation.
    /// </summary>
    public interface IGameTimeService
    {
        /// <summary>
        /// Return current game time object
        /// </summary>
        /// <returns>Actual game time</returns>
        GameTime GetCurrentGameTime();

        /// <summary>
        /// Return seconds elapsed since the start of the application
        /// in float (32-bit) value
        /// </summary>
        /// <returns>Time in seconds from app. start</returns>
        float GetCurrentGameTimeFloat();
    }
}
