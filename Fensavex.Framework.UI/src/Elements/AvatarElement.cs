/*
 * Shows a rendered avatar image inside a UI element. The property setters only store selector,
 * view type, lighting and rotation in fields. Render pushes these to the IAvatarRender object,
 * then places the renderer's texture on the element's SimpleMaterial before drawing. The animation
 * preset is pushed only after it changes, tracked by a dirty flag. Once ReleaseRenderer or
 * FensavexDispose has dropped the renderer, Render draws nothing.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Math;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Fensavex.Framework.UI.Avatars;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.UI.Elements
{
    /// <summary>
    /// Frame around avatar that displays an image of the avatar in the UI.
    /// </summary>
    public class AvatarElement : UIElement
    {
        /// <summary>
        /// Set to null by ReleaseRenderer, after which Render skips all work.
        /// </summary>
        private IAvatarRender _avatarRender;
        private IAvatarSelector _avatarSelector;
        private AvatarAnimationPreset _animationPreset;
        private AvatarViewType _viewType;
        private Vector3 _ambientLightColor;
        private Vector3 _directionalLightColor;
        private Vector3 _lightDirection;
        private Vector3 _worldRotation;

        /// <summary>
        /// Set by the AnimationPreset setter and cleared in Render once the preset has been handed
        /// over, so an unchanged preset is not re-sent on each Render call.
        /// </summary>
        private bool _animationPresetDirty;

        protected SimpleMaterial AvatarMaterial
        {
            get
            {
                return (SimpleMaterial)_quad.Material;
            }
        }

        public AvatarElement()
        {
            _avatarRender = AvatarRenderFactory.GetAvatarRender();
            _viewType = AvatarViewType.Portrait;
            // Default grey light: ambient 0.55 and directional 0.4 per channel, which add up to
            // 0.95 per channel.
            _ambientLightColor = new Vector3(0.55f, 0.55f, 0.55f);
            _directionalLightColor = new Vector3(0.4f, 0.4f, 0.4f);
            // Negative in all three components, with a length of about 1: 0.25 + 0.3749 + 0.3749 ≈
            // 0.9998.
            _lightDirection = new Vector3(-0.5f, -0.6123f, -0.6123f);
            _worldRotation = new Vector3(0.0f, 180.0f, 180.0f);
            _animationPresetDirty = false;

            Material = new SimpleMaterial("AvatarEffect");
        }

        public override void Render(SceneRenderState srs)
        {
            if (_avatarRender != null)
            {
                // The texture is taken before the settings below are pushed to the renderer.
                Texture2D avatarTexture = _avatarRender.GetRenderedAvatar();

                if (_animationPresetDirty)
                {
                    _avatarRender.AnimationPreset = _animationPreset;
                    _animationPresetDirty = false;
                }
                _avatarRender.AvatarSelector = _avatarSelector;
                _avatarRender.SurfaceSize = Size;
                // The renderer is told to show only when the element is both Renderable and
                // Visible. Settings are still pushed while it is hidden.
                _avatarRender.Visible = Renderable && this.Visible;
                _avatarRender.ViewType = _viewType;
                _avatarRender.AmbientLightColor = _ambientLightColor;
                _avatarRender.DirectionalLightColor = _directionalLightColor;
                _avatarRender.LightDirection = _lightDirection;
                _avatarRender.WorldRotation = _worldRotation;

                // The avatar renderer may return a new texture for every call, so the material's
                // texture is only replaced when it differs from the rendered avatar texture.

                if (!AvatarMaterial.Texture.IsNull || avatarTexture != null)
                {
                    // If a texture is already set, it is replaced only by a different instance,
                    // and a null result also replaces it. If no texture is set, the rendered one
                    // is set, and the outer test makes it non-null. For example: no texture and T1
                    // returned sets T1; T1 again leaves it alone; T2 then swaps it in.
                    if (!AvatarMaterial.Texture.IsNull)
                    {
                        if (AvatarMaterial.Texture.Instance != avatarTexture)
                        {
                            AvatarMaterial.SetTexture(avatarTexture);
                        }
                    }
                    else
                    {
                        AvatarMaterial.SetTexture(avatarTexture);
                    }
                }

                // Nothing is drawn while the material holds no texture.
                if (!AvatarMaterial.Texture.IsNull)
                {
                    base.Render(srs);
                }
            }
        }

        public void ReleaseRenderer()
        {
            // Only renderers that implement IDisposable are disposed, but the reference is dropped
            // in every case.
            IDisposable disposable = _avatarRender as IDisposable;
            if (disposable != null)
                disposable.Dispose();

            _avatarRender = null;
        }

        /// <summary>
        /// Avatar selector to use for rendering.
        /// </summary>
        public IAvatarSelector AvatarSelector
        {
            get
            {
                return _avatarSelector;
            }
            set
            {
                _avatarSelector = value;
            }
        }

        /// <summary>
        /// Animation preset to use for the avatar.
        /// </summary>
        public AvatarAnimationPreset AnimationPreset
        {
            get
            {
                return _animationPreset;
            }
            set
            {
                // Even assigning the same preset marks it dirty, so the next Render sends it once
                // more.
                _animationPresetDirty = true;
                _animationPreset = value;
            }
        }

        /// <summary>
        /// Avatar view preset to define avatar position and zoom.
        /// </summary>
        public AvatarViewType ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                _viewType = value;
            }
        }

        /// <summary>
        /// Color to use for the ambient light when rendering the avatar.
        /// </summary>
        public Vector3 AmbientLightColor
        {
            get
            {
                return _ambientLightColor;
            }
            set
            {
                _ambientLightColor = value;
            }
        }


        /// <summary>
        /// Color to use for the directional light when rendering the avatar.
        /// </summary>
        public Vector3 DirectionalLightColor
        {
            get
            {
                return _directionalLightColor;
            }
            set
            {
                _directionalLightColor = value;
            }
        }

        /// <summary>
        /// The direction to use for the directional light when rendering the avatar.
        /// </summary>
        public Vector3 LightDirection
        {
            get
            {
                return _lightDirection;
            }
            set
            {
                _lightDirection = value;
            }
        }

        /// <summary>
        /// The rotation for the avatar in world space.
        /// </summary>
        public Vector3 WorldRotation
        {
            get
            {
                return _worldRotation;
            }
            set
            {
                _worldRotation = value;
            }
        }

        /// <summary>
        /// True if an animation is currently playing for the avatar
        /// </summary>
        public bool IsAnimationPlaying
        {
            get
            {
                return _avatarRender.IsAnimationPlaying;
            }
        }

        #region IFensavexDisposable Members

        /// <summary>
        /// Base cleanup runs first. Then the material's texture is cleared and the material
        /// disposed, and finally the renderer is released, which leaves Render with nothing to do.
        /// </summary>
        public override void FensavexDispose()
        {
            base.FensavexDispose();

            AvatarMaterial.SetTexture(null);
            AvatarMaterial.Dispose();

            ReleaseRenderer();
        }

        #endregion


        #region IPropertyProvider methods

        /// <summary>
        /// Handles the four Vector3 settings by name through their public setters. Any other name,
        /// including AvatarSelector, AnimationPreset and ViewType, which have no case here, goes to
        /// UIElement.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "WorldRotation":
                    WorldRotation = (Vector3)propValue;
                    break;
                case "LightDirection":
                    LightDirection = (Vector3)propValue;
                    break;
                case "DirectionalLightColor":
                    DirectionalLightColor = (Vector3)propValue;
                    break;
                case "AmbientLightColor":
                    AmbientLightColor = (Vector3)propValue;
                    break;
                default:
                    // each base class or derived class is expected to handle
                    // the properties that is specific to that class
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        public override object GetProperty(string propName)
        {
            switch (propName)
            {
                case "WorldRotation":
                    return WorldRotation;
                case "LightDirection":
                    return LightDirection;
                case "DirectionalLightColor":
                    return DirectionalLightColor;
                case "AmbientLightColor":
                    return AmbientLightColor;
                default:
                    return base.GetProperty(propName);
            }
        }

        #endregion
    }
}
