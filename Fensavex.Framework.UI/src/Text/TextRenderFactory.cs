/*
 * Maps a text render type to a new renderer; Sprite is the only supported type and any other
 * throws ArgumentException.
 */
using System;

namespace Fensavex.Framework.UI.Text
{
    public class TextRenderFactory
    {
        public static ITextRender GetTextRender(TextRenderType renderType, TextStyle style, 
            object initParams)
        {
            if (renderType == TextRenderType.Sprite)
            {
                return new SpriteTextRender();
            }

            throw new ArgumentException();
        }
    }
}
