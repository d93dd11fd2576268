// Plain stand-in for the Torque X engine (not rebuilt): the engine of one game. Each frame it
// calls Render on the registered visible scene objects, then Render on the self-rendered
// instances they queued.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T2D;

namespace GarageGames.Torque.XNA
{
    public class TorqueEngineComponent
    {
        private static TorqueEngineComponent _instance;

        private Game _game;
        private T2DSceneGraph _sceneGraph;

        /// <summary>
        /// Made by TorqueGame; the last one made is the Instance.
        /// </summary>
        public TorqueEngineComponent(Game game)
        {
            _game = game;
            _sceneGraph = new T2DSceneGraph();
            _sceneGraph.Camera = new T2DSceneCamera();
            _instance = this;
        }

        public static TorqueEngineComponent Instance
        {
            get { return _instance; }
        }

        public Game Game
        {
            get { return _game; }
        }

        /// <summary>
        /// Renders one frame of the scene onto the current render target. The camera's extent is
        /// the viewport's size, so one world unit is one pixel and the world's origin is the
        /// viewport's centre.
        /// </summary>
        public void RenderScene()
        {
            Viewport viewport = _game.GraphicsDevice.Viewport;
            _sceneGraph.Camera.Extent = new Vector2(viewport.Width, viewport.Height);

            SceneRenderState srs = new SceneRenderState();
            srs.SceneGraph = _sceneGraph;

            foreach (TorqueObject obj in TorqueObjectDatabase.Instance.GetObjects())
            {
                T2DSceneObject sceneObject = obj as T2DSceneObject;
                if (sceneObject != null && sceneObject.Visible)
                {
                    sceneObject.Render(srs);
                }
            }

            SceneRenderer.RenderManager.RenderQueued();
        }
    }
}
