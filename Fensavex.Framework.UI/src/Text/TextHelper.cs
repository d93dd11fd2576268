/*
 * Converts a world position to screen coordinates by adding half the 2D scene camera's extent; for
 * example, an 800 by 600 extent maps world (0,0) to (400,300).
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using GarageGames.Torque.SceneGraph;
using Fensavex.Framework.UI.Base;

namespace Fensavex.Framework.UI.Text
{
  public class TextHelper
  {
    public TextHelper()
    {
    }

    public Vector2 ToScreenCoords(Vector2 worldPosition, SceneRenderState srs)
    {
      GarageGames.Torque.T2D.T2DSceneCamera t2dSceneCamera = srs.SceneGraph.Camera as GarageGames.Torque.T2D.T2DSceneCamera;
      Vector2 deviceHalfExtent = t2dSceneCamera.Extent * 0.5f;
      return worldPosition + deviceHalfExtent;
    }
  }
}
