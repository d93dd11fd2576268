using Fensavex.Framework.Event;

namespace Fensavex.Game.Poker
{
    [EventID]
    public class GlobalGameEvent
    {
        /// <summary>
        /// Asks the game to end the program.
        /// </summary>
        public static EventID RequestGameExit;
    }
}
