// Plain stand-in for XNA's video player (Microsoft.Xna.Framework.Media.VideoPlayer), which
// MonoGame DesktopGL declares but does not implement; it decodes nothing. Compiled into
// Fensavex.Framework.UI, where it takes the place of MonoGame's type.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// Plays a video on the clock: it is playing until the video's length has passed, then
    /// stopped. Pausing keeps the position. Every frame is one blank texture of the video's size.
    /// </summary>
    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch _clock = new Stopwatch();
        private Video _video;
        private MediaState _state = MediaState.Stopped;
        private Texture2D _frame;

        public bool IsMuted { get; set; }

        public MediaState State
        {
            get
            {
                if (_state != MediaState.Stopped && _clock.Elapsed >= _video.Duration)
                {
                    Stop();
                }
                return _state;
            }
        }

        /// <summary>
        /// Starts the video from the beginning.
        /// </summary>
        public void Play(Video video)
        {
            if (_video != video && _frame != null)
            {
                _frame.Dispose();
                _frame = null;
            }
            _video = video;
            _clock.Restart();
            _state = MediaState.Playing;
        }

        public void Pause()
        {
            if (State == MediaState.Playing)
            {
                _clock.Stop();
                _state = MediaState.Paused;
            }
        }

        public void Resume()
        {
            if (State == MediaState.Paused)
            {
                _clock.Start();
                _state = MediaState.Playing;
            }
        }

        public void Stop()
        {
            _clock.Reset();
            _state = MediaState.Stopped;
        }

        /// <summary>
        /// The current frame: the same blank texture each time.
        /// </summary>
        public Texture2D GetTexture()
        {
            if (_frame == null)
            {
                _frame = new Texture2D(_video.GraphicsDevice, _video.Width, _video.Height);
            }
            return _frame;
        }

        public void Dispose()
        {
            if (_frame != null)
            {
                _frame.Dispose();
                _frame = null;
            }
        }
    }
}
