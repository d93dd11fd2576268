// Plain stand-in for the Torque X engine (not rebuilt): loads fonts and other content through the
// game's ContentManager. A font asset that does not exist is missing art and gives a blank font.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.XNA;

namespace GarageGames.Torque.Core
{
    public class ResourceManager
    {
        private static readonly ResourceManager _instance = new ResourceManager();

        private SpriteFont _blankFont;

        public static ResourceManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The game's own ContentManager.
        /// </summary>
        public ContentManager GlobalContentManager
        {
            get { return TorqueEngineComponent.Instance.Game.Content; }
        }

        /// <summary>
        /// Loads a SpriteFont asset; when the asset file does not exist, a blank font is given.
        /// </summary>
        public Resource<SpriteFont> LoadFont(string path)
        {
            SpriteFont font;
            try
            {
                font = GlobalContentManager.Load<SpriteFont>(path);
            }
            catch (ContentLoadException) when (!AssetFileExists(path))
            {
                font = GetBlankFont();
            }

            return new Resource<SpriteFont>(new InternalResource<SpriteFont>(font));
        }

        /// <summary>
        /// Whether the asset's .xnb file is where the ContentManager looks for it.
        /// </summary>
        private bool AssetFileExists(string path)
        {
            try
            {
                TitleContainer.OpenStream(Path.Combine(GlobalContentManager.RootDirectory, path) + ".xnb").Dispose();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Every character is a blank cell 8 wide, lines 16 high, drawn from one transparent texel.
        /// </summary>
        private SpriteFont GetBlankFont()
        {
            if (_blankFont == null)
            {
                Texture2D texture = new Texture2D(TorqueEngineComponent.Instance.Game.GraphicsDevice, 1, 1);
                texture.SetData(new Color[] { Color.Transparent });

                _blankFont = new SpriteFont(texture,
                    new List<Rectangle> { new Rectangle(0, 0, 1, 1) },
                    new List<Rectangle> { new Rectangle(0, 0, 8, 16) },
                    new List<char> { ' ' },
                    16, 0.0f,
                    new List<Vector3> { new Vector3(0, 8, 0) },
                    ' ');
            }

            return _blankFont;
        }
    }
}
