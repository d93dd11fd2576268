/*
 * Names the direction of a focus change, with None for no navigation.
 */
namespace Fensavex.Framework.UI.Base
{
    public enum ChangeFocusContext
    {
        None,
        NavUp,
        NavDown,
        NavLeft,
        NavRight
    }
}
