/*
 * UI element that plays a video loaded through the global content manager and draws its current
 * frame on the element's quad. Setting VideoSource loads the video at once. StartOnLoad starts
 * muted playback either after that load or right away if a video is already loaded, so the two may
 * be set in either order. Each Render pushes the player's frame texture into the quad's
 * SimpleMaterial and draws only while the player reports Playing.
 */
using System.Linq;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Util;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;

namespace Fensavex.Framework.UI.Elements
{
    public class FensavexVideoPlayer : UIElement
    {
        /// <summary>
        /// _initialized becomes true after the first load and stays true; StartOnLoad uses it to
        /// know whether there is a video to start.
        /// </summary>
        bool _initialized = false;
        bool _startOnLoad = false;
        protected string _strVideoSource;
        protected Video _videoSource;
        /// <summary>
        /// One player per element, created with the instance and released in FensavexDispose.
        /// </summary>
        protected VideoPlayer _videoPlayer = new VideoPlayer();

        public string VideoSource
        {
            set
            {
                // Every assignment reloads through the content manager and, with StartOnLoad set,
                // restarts playback from the beginning.
                _strVideoSource = value;
                Initialize();
            }

            get { return _strVideoSource; }
            
        }

        public bool StartOnLoad
        {
            set
            {
                _startOnLoad = value;
                // Example: setting StartOnLoad true and then VideoSource starts in Initialize;
                // setting VideoSource and then StartOnLoad true starts here. Setting it false does
                // not stop a video that is playing.
                if (_startOnLoad && _initialized)
                {
                    Start();
                }
            }
        }

        //Load the video.
        private void Initialize()
        {            
            _videoSource = ResourceManager.Instance.GlobalContentManager.Load<Video>(_strVideoSource);
            _initialized = true;

            if (_startOnLoad)
            {
                Start();
            }
        }
        
        public void Start()
        {
            // Playback is always muted and begins again from the start of the video.
            _videoPlayer.IsMuted = true;
            _videoPlayer.Play(_videoSource);
        }

        /// <summary>
        /// Toggles between playing and paused; from any other state, such as after Stop, it plays
        /// again from the beginning.
        /// </summary>
        public void PauseResume()
        {
            if (_videoPlayer.State == MediaState.Playing)
            {
                _videoPlayer.Pause();
            }
            else if (_videoPlayer.State == MediaState.Paused)
            {
                _videoPlayer.Resume();
            }
            else
            {
                _videoPlayer.Play(_videoSource);
            }
        }

        public void Stop()
        {
            _videoPlayer.Stop();
        }

        /// <summary>
        /// Scene files set properties by name through here.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "VideoSource":
                    VideoSource = (string)propValue;
                    break;

                case "StartOnLoad":
                    StartOnLoad = (bool)propValue;
                    break;

                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        #region Torque Overloads
        /// <summary>
        /// While the player is not Playing nothing is drawn, including anything the base Render
        /// would draw.
        /// </summary>
        public override void Render(SceneRenderState srs)
        {
            // Have we started giving out frames yet?
            if (MediaState.Playing == _videoPlayer.State)
            {
                // Yes.  We should display a movie.  Start by retrieving the
                // Texture from VideoPlayer.
                Texture2D vidTexture = _videoPlayer.GetTexture();

                // The material texture is replaced only when it is empty or differs from the
                // player's current texture, so SetTexture is not called on every frame.
                if (VideoMaterial.Texture.IsNull || VideoMaterial.Texture.Instance != vidTexture)
                {
                    VideoMaterial.SetTexture(vidTexture);
                }

                // Now draw it!
                if (!VideoMaterial.Texture.IsNull)
                {
                    base.Render(srs);
                }
            }
        }

        /// <summary>
        /// The quad's material must be a SimpleMaterial, or the cast fails.
        /// </summary>
        protected SimpleMaterial VideoMaterial
        {
            get { return (SimpleMaterial)_quad.Material; }
        }

        /// <summary>
        /// Playback stops before the player is disposed; the base then disposes the quad.
        /// </summary>
        public override void FensavexDispose()
        {
            Stop();
            _videoPlayer.Dispose();
            base.FensavexDispose();
        }
    }
    #endregion
}
