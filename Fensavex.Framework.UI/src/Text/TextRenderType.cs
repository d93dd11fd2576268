/*
 * Kinds of text rendering, where None is -1 so that Sprite starts at zero.
 */
namespace Fensavex.Framework.UI.Text
{
    public enum TextRenderType
    {
        None = -1,
        Sprite,
        Vector,
        Bitmap
    }
}
