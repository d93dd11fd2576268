// Plain stand-in for XNA's video (Microsoft.Xna.Framework.Media.Video), which MonoGame DesktopGL
// declares but does not implement; no video is decoded. Compiled into Fensavex.Framework.UI, where
// it takes the place of MonoGame's type.
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// A video asset: its length and frame size, and the device its frames would be drawn on.
    /// </summary>
    public sealed class Video
    {
        internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Duration = duration;
            Width = width;
            Height = height;
        }

        internal GraphicsDevice GraphicsDevice { get; private set; }
        internal TimeSpan Duration { get; private set; }
        internal int Width { get; private set; }
        internal int Height { get; private set; }
    }

    /// <summary>
    /// Reads a video asset: an .xnb naming this reader
    /// ("Microsoft.Xna.Framework.Media.VideoReader, Fensavex.Framework.UI") whose object holds the
    /// length in milliseconds, the width and the height, each a 32-bit integer.
    /// </summary>
    public sealed class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            TimeSpan duration = TimeSpan.FromMilliseconds(input.ReadInt32());
            int width = input.ReadInt32();
            return new Video(graphics.GraphicsDevice, duration, width, input.ReadInt32());
        }
    }
}
