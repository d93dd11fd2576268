/*
 * Shared player limits: at most four players, and -1 as the marker for no valid player index.
 */
namespace Fensavex.Framework.Core
{
    public class UsefulConstants
    {
        public static readonly int MaxPlayerCount = 4;
        public static readonly int InvalidPlayerIndex = -1;
    }
}
