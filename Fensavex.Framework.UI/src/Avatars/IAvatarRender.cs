/*
 * Declares the contract for drawing an avatar into a texture. A selector supplies the avatar, and
 * properties set the surface size, view, rotation, animation preset and lighting.
 * GetRenderedAvatar returns the drawn texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.UI.Avatars
{
    public enum AvatarViewType
    {
        /// <summary>
        /// None is -1, so the first real view, Portrait, is 0.
        /// </summary>
        None = -1,
        Portrait,
        FullBody
    }
    public interface IAvatarRender
    {
        #region IAvatarRender Members
        IAvatarSelector AvatarSelector { get; set; }
        AvatarAnimationPreset AnimationPreset { get; set; }
        Vector2 SurfaceSize { get; set;}
        bool Visible { get;set; }
        bool IsAnimationPlaying { get; }
        Vector3 WorldRotation { get; set; }
        AvatarViewType ViewType { get; set; }

        //Lights
        Vector3 DirectionalLightColor { get; set;}
        Vector3 AmbientLightColor { get; set;}
        Vector3 LightDirection { get; set; }

        Texture2D GetRenderedAvatar();
        void Update();
        #endregion
    }

}
