// Plain stand-in for the Torque X engine (not rebuilt): the 2D camera and the scene graph that
// holds it. One world unit is one pixel; the engine sets Extent to the viewport's size each frame.
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.T2D
{
    public class T2DSceneCamera
    {
        /// <summary>
        /// Width and height of the world area the camera shows.
        /// </summary>
        public Vector2 Extent { get; set; }
    }

    public class T2DSceneGraph
    {
        public T2DSceneCamera Camera { get; set; }
    }
}
