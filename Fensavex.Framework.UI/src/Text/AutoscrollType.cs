/*
 * Chooses the axis for automatic text scrolling, or none.
 */
namespace Fensavex.Framework.UI.Text
{
    public enum AutoscrollType
    {
        None,
        Horizontal,
        Vertical
    }
}
