/*
 * Maps each TextRenderType to one shared font loader, filled once by the static constructor; a
 * render type with no registered loader gets null from GetFontLoader.
 */
using System.Collections.Generic;

namespace Fensavex.Framework.UI.Text
{
  /// <summary>
  /// Factory class for font loaders
  /// </summary>
  public class FontLoaderFactory
  {
    #region Fields
    /// <summary>
    /// Map of font loaders
    /// </summary>
    private static Dictionary<TextRenderType, IFontLoader> _loaders;
    #endregion

    #region Constructors
    static FontLoaderFactory()
    {
      _loaders = new Dictionary<TextRenderType, IFontLoader>();
      FillLoaders();
    }
    #endregion

    #region Methods
    public static IFontLoader GetFontLoader(TextRenderType renderType)
    {
      IFontLoader fontLoader = null;
      _loaders.TryGetValue(renderType, out fontLoader);
      return fontLoader;
    }
    #endregion
    #region Implementation

    private static void FillLoaders()
    {
      // Only Sprite is registered, so every other render type gets null.
      _loaders.Add(TextRenderType.Sprite, new SpriteFontLoader());
    }
    #endregion
  }
}
