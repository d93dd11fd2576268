// Plain stand-in for the Torque X engine (not rebuilt): gives the render queue that scene objects
// add their render instances to.
using GarageGames.Torque.RenderManager;

namespace GarageGames.Torque.SceneGraph
{
    public static class SceneRenderer
    {
        private static readonly RenderQueue _renderManager = new RenderQueue();

        public static RenderQueue RenderManager
        {
            get { return _renderManager; }
        }
    }
}
