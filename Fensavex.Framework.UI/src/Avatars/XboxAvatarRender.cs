using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using GarageGames.Torque.Avatars;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.UI.Avatars
{
    /// <summary>
    /// Handles rendering and animating the avatar with the given parameters.
    /// </summary>
    public class XboxAvatarRender : IAvatarRender, IDisposable
    {
        /// <summary>
        /// These are flags that get set whenever one of the properties on the control is
        /// changed and the control needs to react to it.  We have to delay this reaction
        /// until the control is drawn because the avatar object could be unregistered
        /// before then.  We don't want unregistering an avatar to clear the dirty flags,
        /// though, since the avatar could get registered again before this control gets
        /// drawn.
        /// </summary>
        [Flags]
        public enum AvatarDirtyFlag
        {
            /// <summary>
            /// Each flag is its own bit so several pending changes can be held at once and tested
            /// independently in Update.
            /// </summary>
            None = 0,
            Selector = 1,
            ControlSize = (1 << 1),
            AnimationPreset = (1 << 2),
            AvatarViewType = (1 << 3),
            LightProperties = (1 << 4)
        }
        

        private IAvatarSelector _avatarSelector;
        private Vector2 _surfaceSize;
        private AvatarAnimationPreset _animationPreset;
        private RenderTarget2D _renderTarget;
        private AvatarRenderer _avatarRender;
        private AvatarAnimation _avatarAnimation;
        private Vector3 _worldRotation;
        private AvatarViewType _viewType;
        private Vector3 _directionalLightColor;
        private Vector3 _ambientLightColor;

        /// <summary>
        /// The position vector for the light
        /// </summary>
        private Vector3 _lightDirection;

        /// <summary>
        /// The avatar controller instance
        /// </summary>
        private IAvatarController _avatarController; // System service

        /// <summary>
        /// Any of the properties that have been set since the last time the control rendered
        /// </summary>
        private AvatarDirtyFlag _dirtyFlags;

        /// <summary>
        /// If we have rendered the texture of the avatar at least once yet
        /// </summary>
        private bool _textureReady;

        /// <summary>
        /// We want the animations and stuff to update only while the avatar is visible.
        /// </summary>
        private bool _visible;

        /// <summary>
        /// If we are not animating, this will be false.  If we are playing an animation, this will
        /// be true.
        /// </summary>
        private bool _animPlaying;

        /// <summary>
        /// How far into the animation we are right now
        /// </summary>
        private TimeSpan _animationPosition;

        /// <summary>
        /// The list of bone transforms used for rendering
        /// </summary>
        private List<Matrix> _boneTransforms;

        /// <summary>
        /// Represents the current facial expression of the avatar
        /// </summary>
        private AvatarExpression _expression;

        /// <summary>
        /// Array that translates the view coeffs enum to the actual coeffs.  The
        /// x holds the height that the camera location is determined from, the y holds
        /// the y location of the camera (from the ground up), and the z holds how high
        /// we want the avatar to be pointed while drawing.
        /// </summary>
        static private Vector3[] ViewCoefficients = new Vector3[]{
            new Vector3(.75f, .5625f, .8125f),  // 9-10 feet =  6'0" avatar
            new Vector3(.75f, 2.2f, .8125f)    // 57-58 feet = 6'0" avatar
        };

        public XboxAvatarRender()
        {
            _avatarSelector     = null;
            _renderTarget       = null;
            _surfaceSize        = new Vector2();
            _dirtyFlags         = AvatarDirtyFlag.None;
            _textureReady       = false;
            _avatarRender       = null;
            _avatarAnimation    = null;
            // An out-of-range preset value so the first real assignment always differs and marks
            // the animation dirty.
            _animationPreset    = (AvatarAnimationPreset)(-1);
            _visible            = false;
            _animPlaying        = false;
            _boneTransforms     = new List<Matrix>(16);
            // Yaw 0, pitch 180, roll 180 in degrees; converted to radians only when the view is
            // rebuilt.
            _worldRotation      = new Vector3(0, 180, 180);

            // Get a reference to the avatar controller so we can register ourselves
            // to draw avatars and request render targets for our avatar to draw on
            _avatarController = GameServices<IAvatarController>.GetService();
            // With no controller service the instance is never registered, so neither callback
            // runs and nothing is drawn.
            if (null != _avatarController)
            {
                _avatarController.RegisterAvatar(this, UpdateCallback, RenderCallback);
            }
        }


        /// <summary>
        /// The selector that holds the information on how to display this avatar.
        /// </summary>
        public IAvatarSelector AvatarSelector
        {
            get
            {
                return _avatarSelector;
            }
            set
            {
                // The dirty bit is set only on a real change; the field is stored either way, so a
                // repeated value queues no work.
                if (_avatarSelector != value)
                {
                    _dirtyFlags |= AvatarDirtyFlag.Selector;
                }
                _avatarSelector = value;
            }
        }

        /// <summary>
        /// The animation preset that the control will go into (either by default or if the animation
        /// was set to end on the current animation)
        /// </summary>
        public AvatarAnimationPreset AnimationPreset
        {
            get
            {
                return _animationPreset;
            }
            set
            {
                if (_animationPreset != value)
                {
                    _dirtyFlags |= AvatarDirtyFlag.AnimationPreset;
                }
                _animationPreset = value;
            }
        }

        /// <summary>
        /// The size of the control.  Setting this to even one pixel less than one will
        /// crash the game (since it needs to be rendered into a texture).
        /// </summary>
        public Vector2 SurfaceSize
        {
            get
            {
                return _surfaceSize;
            }
            set
            {
                // Any change, including to zero or negative sizes, queues a new render target (with
                // its depth format) of this size on the next update.
                if (_surfaceSize != value)
                {
                    _dirtyFlags |= AvatarDirtyFlag.ControlSize;
                }
                _surfaceSize = value;
            }
        }

        /// <summary>
        /// Sets whether we should be visible.  If we are not visible, we will not animate.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                // Hiding stops both callbacks from doing work but leaves pending dirty flags in
                // place until visible again.
                _visible = value;
            }
        }

        /// <summary>
        /// Whether we are playing an animation or not.
        /// </summary>
        public bool IsAnimationPlaying
        {
            get
            {
                return _animPlaying;
            }
        }

        /// <summary>
        /// World rotation that gets applied to the avatar (yaw, pitch, roll in degrees).  By default,
        /// this is (0, 180, 180) which orients the avatar to face the viewer.  The y rotation can be
        /// modified to get basic orientation rotations.
        /// </summary>
        public Vector3 WorldRotation
        {
            get
            {
                return _worldRotation;
            }
            set
            {
                if (_worldRotation != value)
                {
                    // Rotation shares the view-type flag because both are applied together when
                    // the world and view matrices are rebuilt.
                    _dirtyFlags |= AvatarDirtyFlag.AvatarViewType;
                }
                _worldRotation = value;
            }
        }

        /// <summary>
        /// The avatar view type.  This is used to determine where the camera and light
        /// are located and the direction they face.
        /// </summary>
        public AvatarViewType ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                if (_viewType != value)
                {
                    _dirtyFlags |= AvatarDirtyFlag.AvatarViewType;
                }
                _viewType = value;
            }
        }

        /// <summary>
        /// The directional light color.  This is the color of the main lightsource.  The
        /// other one the exists is an ambient light of very weak strength to illuminate the
        /// parts that would otherwise be in shadow.  This lighting method is called halflighting.
        /// </summary>
        public Vector3 DirectionalLightColor
        {
            get
            {
                return _directionalLightColor;
            }
            set
            {
                if (_directionalLightColor != value)
                {
                    _dirtyFlags |= AvatarDirtyFlag.LightProperties;
                }
                _directionalLightColor = value;
            }
        }

        /// <summary>
        /// The color of the ambient light.  This is a very weak light that comes from all
        /// directions to help illuminate the parts of the avatar that are in shadow.
        /// </summary>
        public Vector3 AmbientLightColor
        {
            get
            {
                return _ambientLightColor;
            }
            set
            {
                if (_ambientLightColor != value)
                {
                    _dirtyFlags |= AvatarDirtyFlag.LightProperties;
                }
                _ambientLightColor = value;
            }
        }

        /// <summary>
        /// The initial direction of the light (before any world transformations are applied).
        /// </summary>
        public Vector3 LightDirection
        {
            get
            {
                return _lightDirection;
            }
            set
            {
                if (_lightDirection != value)
                {
                    _dirtyFlags |= AvatarDirtyFlag.LightProperties;
                }
                _lightDirection = value;
            }
        }

        /// <summary>
        /// Gets the rendered texture of the avatar.  If it is not ready for whatever reason,
        /// the return value will be null.
        /// </summary>
        public Texture2D GetRenderedAvatar()
        {
            // Stays null until a render pass has completed, and again after every size change
            // until the next pass.
            if (!_textureReady)
            {
                return null;
            }
            return _renderTarget;
        }

        /// <summary>
        /// Disposes the renderer, unregisters ourselves with the avatar controller and
        /// releases the render target and animation.
        /// </summary>
        public void Dispose()
        {
            // The renderer is disposed before unregistering; render target and animation go back
            // to the controller rather than being disposed here.
            if (_avatarRender != null)
            {
                _avatarRender.Dispose();
                _avatarRender = null;
            }
            if (_avatarController != null)
            {
                _avatarController.UnregisterAvatar(this);
                
                if (_renderTarget != null)
                {
                    _avatarController.ReleaseRenderTarget(_renderTarget);
                }
                
                if (_avatarAnimation != null)
                {
                    _avatarController.ReleaseAnimation(_avatarAnimation);
                }
            }
        }

        /// <summary>
        /// Updates the dirty flags and alters the control when a dirty flag is set.
        /// </summary>
        public void Update()
        {
            // The order matters: the selector creates the renderer that the view and light
            // handlers write into, and the size sets the aspect ratio used by the view.
            if ((_dirtyFlags & AvatarDirtyFlag.Selector) != AvatarDirtyFlag.None)
            {
                OnAvatarSelectorChanged();
            }
            if ((_dirtyFlags & AvatarDirtyFlag.ControlSize) != AvatarDirtyFlag.None)
            {
                OnControlSizeChanged();
            }
            if ((_dirtyFlags & AvatarDirtyFlag.AnimationPreset) != AvatarDirtyFlag.None)
            {
                OnAnimationPresetChanged();
            }
            if ((_dirtyFlags & AvatarDirtyFlag.AvatarViewType) != AvatarDirtyFlag.None)
            {
                OnViewTypeChanged();
            }
            if ((_dirtyFlags & AvatarDirtyFlag.LightProperties) != AvatarDirtyFlag.None)
            {
                OnLightPropertiesChanged();
            }
            // Cleared only after every handler has run, so a flag raised during a handler in this
            // pass is also dropped.
            _dirtyFlags = AvatarDirtyFlag.None;
        }

        /// <summary>
        /// Reacts to the selector changing by creating a new avatar render.
        /// </summary>
        private void OnAvatarSelectorChanged()
        {
            if (_avatarRender != null)
            {
                _avatarRender.Dispose();
                _avatarRender = null;
            }
            if (_avatarSelector != null)
            {
                // A fresh renderer has no camera or lighting, so both are applied at once below.
                _avatarRender = new AvatarRenderer(_avatarSelector.Description, _avatarSelector.AppearFromTeleport);
                OnViewTypeChanged();
                OnLightPropertiesChanged();

                // When we create a new render, we have to reset the view type
                // and the lighting properties
                _dirtyFlags &= ~AvatarDirtyFlag.AvatarViewType;
                _dirtyFlags &= ~AvatarDirtyFlag.LightProperties;
            }
        }

        /// <summary>
        /// Reacts to the control size changing by acquiring a new render target with its own
        /// depth/stencil format.
        /// </summary>
        private void OnControlSizeChanged()
        {
            // The old texture belongs to the released target, so it must not be returned until the
            // new target has been drawn into.
            _textureReady = false;
            if (_renderTarget != null)
            {
                _avatarController.ReleaseRenderTarget(_renderTarget);
            }
            _renderTarget = _avatarController.AcquireRenderTarget(_surfaceSize);
        }

        /// <summary>
        /// Reacts to the animation preset changing by acquiring a new animation.
        /// </summary>
        private void OnAnimationPresetChanged()
        {
            if (_avatarAnimation != null)
            {
                _avatarController.ReleaseAnimation(_avatarAnimation);
            }
            // Assumes a controller exists; a null service leads to a null reference here.
            _avatarAnimation = _avatarController.AcquireAnimation(_animationPreset);
            _animationPosition = new TimeSpan(0); // reset to the start of the new animation
            _boneTransforms.Clear();
            // Seeds the bone list so the render callback has a pose before the first animation
            // update.
            _boneTransforms.AddRange(_avatarAnimation.BoneTransforms);
        }

        /// <summary>
        /// Reacts to the view type changing by applying a projection and view transform using
        /// the proper coefficients to give the illusion of a close/far camera angle on our avatar.
        /// </summary>
        private void OnViewTypeChanged()
        {
            if (_avatarSelector != null && _avatarRender != null && _viewType != AvatarViewType.None)
            {
                // The view type is used directly as an index, so its non-None values must stay
                // within the ViewCoefficients table.
                Vector3 coeffs = ViewCoefficients[(int) _viewType];
                // A zero height falls back to a square aspect instead of dividing by zero.
                float aspectRatio = (_surfaceSize.Y != 0) ? _surfaceSize.X / _surfaceSize.Y : 1.0f;
                float height = _avatarSelector.Description.Height;

                // For a 1.8 unit tall avatar with the first coefficients: eye height 1.45,
                // distance 1.31, aim point 1.46.
                float fz = height * coeffs.X + 0.1f;
                float fy = height * coeffs.Y + 0.3f;
                float fCenter = height * coeffs.Z;

                _avatarRender.World = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(_worldRotation.X),
                                                                    MathHelper.ToRadians(_worldRotation.Y),
                                                                    MathHelper.ToRadians(_worldRotation.Z))
                                                                    * Matrix.CreateTranslation(0, -0.15f, 0);
                _avatarRender.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), aspectRatio, 0.01f, 200);
                _avatarRender.View = Matrix.CreateLookAt(new Vector3(0, fz, fy), new Vector3(0, fCenter, 0), Vector3.Up);
            }
        }

        /// <summary>
        /// Applies the light properties set by the user (default is full bright).
        /// </summary>
        private void OnLightPropertiesChanged()
        {
            if (_avatarRender != null)
            {
                _avatarRender.AmbientLightColor = _ambientLightColor;
                _avatarRender.LightColor = _directionalLightColor;
                _avatarRender.LightDirection = _lightDirection;
            }
        }

        /// <summary>
        /// Called during the avatar controller's update cycle by our callback.  Just updates
        /// the animation and plays it if applicable.
        /// </summary>
        private void UpdateCallback(GameTime gameTime)
        {
            if (_visible)
            {
                // Pending property changes are applied here, on the controller's update cycle,
                // instead of in the setters.
                this.Update();
                if (_avatarRender != null && _avatarAnimation != null && _avatarRender.IsLoaded && _avatarSelector != null)
                {
                    // Animation updating
                    _avatarAnimation.CurrentPosition = _animationPosition;
                    _avatarAnimation.Update(gameTime.ElapsedGameTime, _avatarSelector.LoopAnimations);
                    _animationPosition = _avatarAnimation.CurrentPosition;
                    _boneTransforms.Clear();
                    _boneTransforms.AddRange(_avatarAnimation.BoneTransforms);
                    _expression = _avatarAnimation.Expression;
                    // Playing is false once the position reaches the animation length.
                    _animPlaying = (_animationPosition < _avatarAnimation.Length);
                    if (!_animPlaying && !_avatarSelector.LoopAnimations)
                    {
                        // A finished non-looping animation falls back to the standing preset,
                        // picked up by Update on the next cycle.
                        _animationPreset = AvatarAnimationPreset.Stand1;
                        _dirtyFlags |=  AvatarDirtyFlag.AnimationPreset;
                    }
                }
            }
        }

        /// <summary>
        /// Called during the avatar controller's render cycle by our callback.
        /// Renders the avatar using the current render properties to the given render
        /// target.
        /// </summary>
        private void RenderCallback(int renderTargetNumber, GraphicsDevice device)
        {
            // Skips drawing until a size, a selector and a preset have all been applied at least
            // once.
            if (_visible &&
                _renderTarget != null &&
                _avatarRender != null &&
                _avatarAnimation != null &&
                _boneTransforms.Count > 0)
            {
                device.SetRenderTarget(_renderTarget);
                // Clears to transparent black so only the avatar shows when the texture is
                // composited.
                device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil,
                                new Color(Microsoft.Xna.Framework.Color.Black, 0),
                                1, 0);
                _avatarRender.Draw(_boneTransforms, _expression);
                // Unbinds the target so its texture can be read back in GetRenderedAvatar.
                device.SetRenderTarget(null);
                _textureReady = true;
            }
        }
    }
}
