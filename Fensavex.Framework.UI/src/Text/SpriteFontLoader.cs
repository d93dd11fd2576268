using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;

namespace Fensavex.Framework.UI.Text
{
  /// <summary>
  /// Loads sprite font
  /// </summary>
  public class SpriteFontLoader : IFontLoader
  {
    /// <summary>
    /// Loads sprite font
    /// </summary>
    /// <param name="path">Path to the font</param>
    /// <returns>Returns <see cref="SpriteFont"/></returns>
    public object LoadFont(string path)
    {
      // Fonts are loaded through the Torque resource manager.
      return ResourceManager.Instance.LoadFont(path);
    }
  }
}
