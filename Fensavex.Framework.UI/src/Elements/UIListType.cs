/*
 * Chooses whether a list lays its items out vertically or horizontally.
 */
namespace Fensavex.Framework.UI.Elements
{
    public enum UIListType
    {
        Vertical,
        Horizontal
    }
}
