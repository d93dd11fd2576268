/*
 * Lists slider orientations, with None meaning no orientation is set.
 */
namespace Fensavex.Framework.UI.Behaviors
{
    public enum SliderPositionType
    {
        None,
        Vertical,
        Horizontal
    }
}
