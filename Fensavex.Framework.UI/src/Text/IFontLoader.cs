/*
 * Loads a font from a path and returns it as an object, so each render type can supply its own
 * font object.
 */
using GarageGames.Torque.Platform.Xna;
using Microsoft.Xna.Framework.Graphics;

namespace Fensavex.Framework.UI.Text
{
    public interface IFontLoader
    {
        object LoadFont(string path);
    }
}
