// Plain stand-in for the Torque X engine (not rebuilt): the avatar services a game registers
// (AvatarComponent implements all three).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace GarageGames.Torque.Avatars
{
    /// <summary>
    /// Keeps the avatars to update and render each frame, and hands out their render targets and
    /// animations.
    /// </summary>
    public interface IAvatarController
    {
        /// <summary>
        /// update is called on each game update; render on each draw, with the render target
        /// slot to draw into (always 0: MonoGame binds one target with SetRenderTarget) and the
        /// device.
        /// </summary>
        void RegisterAvatar(object avatar, Action<GameTime> update, Action<int, GraphicsDevice> render);
        void UnregisterAvatar(object avatar);

        /// <summary>
        /// A render target of the given size with a depth and stencil buffer; being a RenderTarget2D
        /// it is also the texture drawn into.
        /// </summary>
        RenderTarget2D AcquireRenderTarget(Vector2 size);
        void ReleaseRenderTarget(RenderTarget2D renderTarget);

        AvatarAnimation AcquireAnimation(AvatarAnimationPreset preset);
        void ReleaseAnimation(AvatarAnimation animation);
    }

    /// <summary>
    /// The service that renders the registered avatars; nothing calls it by this interface.
    /// </summary>
    public interface IAvatarRootRenderer
    {
    }

    /// <summary>
    /// Takes the game's avatar surface list.
    /// </summary>
    public interface IAvatarsInitializer
    {
        void InitializeAvatars(string xml);
    }
}
