/*
 * Holds the two event identifiers that GuideHelperComponent posts for visibility and trial-mode
 * changes.
 */
using Microsoft.Xna.Framework.GamerServices;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Core
{
    [EventID]
    public class GuideEvent
    {
        public static EventID StateChanged;
        public static EventID TrialStateChanged;
    }
}
