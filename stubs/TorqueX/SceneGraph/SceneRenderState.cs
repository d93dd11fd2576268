// Plain stand-in for the Torque X engine (not rebuilt): what a scene object is handed when it is
// rendered.
using GarageGames.Torque.T2D;

namespace GarageGames.Torque.SceneGraph
{
    public class SceneRenderState
    {
        /// <summary>
        /// The scene graph being rendered, holding its camera.
        /// </summary>
        public T2DSceneGraph SceneGraph { get; set; }
    }
}
