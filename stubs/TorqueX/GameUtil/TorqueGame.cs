// Plain stand-in for the Torque X engine (not rebuilt): the game class a Torque X game derives
// from. It creates the GraphicsDeviceManager and the engine, and draws the scene each frame.
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;

namespace GarageGames.Torque.GameUtil
{
    public class TorqueGame : Game
    {
        private GraphicsDeviceManager _graphicsManager;
        private SceneLoader _sceneLoader;

        public TorqueGame()
        {
            // The screens are laid out for 1280 by 720.
            _graphicsManager = new GraphicsDeviceManager(this);
            _graphicsManager.PreferredBackBufferWidth = 1280;
            _graphicsManager.PreferredBackBufferHeight = 720;
            _sceneLoader = new SceneLoader();
            new TorqueEngineComponent(this);
        }

        public SceneLoader SceneLoader
        {
            get { return _sceneLoader; }
        }

        /// <summary>
        /// The game's drawable components draw first (the avatar component into its render
        /// targets); then the back buffer is cleared and the scene rendered onto it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            GraphicsDevice.Clear(Color.Black);
            TorqueEngineComponent.Instance.RenderScene();
        }
    }
}
