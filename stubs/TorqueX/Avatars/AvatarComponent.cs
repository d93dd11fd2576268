// Plain stand-in for the Torque X engine (not rebuilt): the avatar component. It calls the
// registered avatars' update callbacks on each update and their render callbacks on each draw,
// and hands out render targets and animations.
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace GarageGames.Torque.Avatars
{
    public class AvatarComponent : DrawableGameComponent, IAvatarController, IAvatarRootRenderer, IAvatarsInitializer
    {
        private class AvatarEntry
        {
            public object Avatar;
            public Action<GameTime> Update;
            public Action<int, GraphicsDevice> Render;
        }

        // Avatars may register from the thread that loads a scene, so the list is locked.
        private List<AvatarEntry> _avatars;

        public AvatarComponent(Game game)
            : base(game)
        {
            _avatars = new List<AvatarEntry>();
        }

        public void RegisterAvatar(object avatar, Action<GameTime> update, Action<int, GraphicsDevice> render)
        {
            AvatarEntry entry = new AvatarEntry();
            entry.Avatar = avatar;
            entry.Update = update;
            entry.Render = render;
            lock (_avatars)
            {
                _avatars.Add(entry);
            }
        }

        public void UnregisterAvatar(object avatar)
        {
            lock (_avatars)
            {
                _avatars.RemoveAll(delegate(AvatarEntry entry) { return entry.Avatar == avatar; });
            }
        }

        /// <summary>
        /// A new target; a size below one pixel is refused by MonoGame.
        /// </summary>
        public RenderTarget2D AcquireRenderTarget(Vector2 size)
        {
            return new RenderTarget2D(GraphicsDevice, (int)size.X, (int)size.Y, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
        }

        public void ReleaseRenderTarget(RenderTarget2D renderTarget)
        {
            renderTarget.Dispose();
        }

        public AvatarAnimation AcquireAnimation(AvatarAnimationPreset preset)
        {
            return new AvatarAnimation(preset);
        }

        public void ReleaseAnimation(AvatarAnimation animation)
        {
            animation.Dispose();
        }

        /// <summary>
        /// Render targets are made on request, so nothing is taken from the surface list; the XML
        /// is only parsed.
        /// </summary>
        public void InitializeAvatars(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
        }

        /// <summary>
        /// Calls each registered avatar's update callback, in registration order.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            foreach (AvatarEntry entry in GetAvatars())
            {
                entry.Update(gameTime);
            }
        }

        /// <summary>
        /// Calls each registered avatar's render callback, then sets the back buffer as the render
        /// target again.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (AvatarEntry entry in GetAvatars())
            {
                entry.Render(0, GraphicsDevice);
            }
            GraphicsDevice.SetRenderTarget(null);
        }

        private AvatarEntry[] GetAvatars()
        {
            lock (_avatars)
            {
                return _avatars.ToArray();
            }
        }
    }
}
