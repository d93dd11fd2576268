using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.UI.Avatars
{
    /// <summary>
    /// Null object implementation of <see cref="IAvatarRender"/> for Windows platform
    /// </summary>
    class PCAvatarRender : IAvatarRender
    {
        #region IAvatarRender Members

        /// <summary>
        /// Not used in this implementation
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
        /// Not used in this implementation
        /// </summary>
        public AvatarAnimationPreset AnimationPreset
        {
            get
            {
                return _animationPreset;
            }
            set
            {
                _animationPreset = value;
            }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public Vector2 SurfaceSize
        {
            get
            {
                return _surfaceSize;
            }
            set
            {
                _surfaceSize = value;
            }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public bool IsAnimationPlaying
        {
            // It never animates, so this is always false.
            get { return false; }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public Vector3 WorldRotation
        {
            get
            {
                // Setters on these properties discard the value; getters return zero or None.
                return new Vector3(0.0f);
            }
            set
            {
            }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public AvatarViewType ViewType
        {
            get
            {
                return AvatarViewType.None;
            }
            set
            {
            }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public Vector3 DirectionalLightColor
        {
            get
            {
                return new Vector3();
            }
            set
            {
            }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public Vector3 AmbientLightColor
        {
            get
            {
                return new Vector3();
            }
            set
            {
            }
        }
        /// <summary>
        /// Not used in this implementation
        /// </summary>
        public Vector3 LightDirection
        {
            get
            {
                return new Vector3();
            }
            set
            {
            }
        }
        /// <summary>
        /// Null object implementation. Returns null
        /// </summary>
        /// <returns>Always <c>null</c></returns>
        public Texture2D GetRenderedAvatar()
        {
            // Callers must handle a null texture.
            return null;
        }
        /// <summary>
        /// No-Op method.
        /// </summary>
        public void Update()
        { 
        }

        private IAvatarSelector _avatarSelector;
        private AvatarAnimationPreset _animationPreset;
        private Vector2 _surfaceSize;
        private bool _visible;
        #endregion
    }
}
