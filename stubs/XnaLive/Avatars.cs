// Stand-in for the avatar types of XNA's Xbox LIVE parts (Microsoft.Xna.Framework.GamerServices),
// which MonoGame lacks. Not rebuilt: a description is an opaque byte blob, the renderer draws
// nothing and an animation only keeps time and a rest pose.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female = 0,
        Male = 1
    }

    public enum AvatarAnimationPreset
    {
        Stand0 = 0,
        Stand1 = 1
    }

    /// <summary>
    /// Facial expression handed from an animation to the renderer.
    /// </summary>
    public struct AvatarExpression
    {
    }

    /// <summary>
    /// The look of an avatar, carried as bytes so it can be sent to other machines.
    /// </summary>
    public class AvatarDescription
    {
        private const int DescriptionSize = 32;
        private static readonly Random _random = new Random();

        private byte[] _description;

        public AvatarDescription(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            _description = (byte[])data.Clone();
        }

        public byte[] Description
        {
            get { return (byte[])_description.Clone(); }
        }

        /// <summary>
        /// Height in metres, between 1.5 and 2.0, read from the description.
        /// </summary>
        public float Height
        {
            get { return 1.5f + 0.5f * ((_description.Length > 1) ? _description[1] : 128) / 255f; }
        }

        public static AvatarDescription CreateRandom()
        {
            lock (_random)
            {
                return CreateRandom(_random.Next(2) == 0 ? AvatarBodyType.Female : AvatarBodyType.Male);
            }
        }

        public static AvatarDescription CreateRandom(AvatarBodyType bodyType)
        {
            byte[] data = new byte[DescriptionSize];
            lock (_random)
            {
                _random.NextBytes(data);
            }
            data[0] = (byte)bodyType;
            return new AvatarDescription(data);
        }
    }

    /// <summary>
    /// Keeps the position in a preset animation; the pose is the rest pose of every bone.
    /// </summary>
    public class AvatarAnimation : IDisposable
    {
        public const int BoneCount = 71;
        private static readonly TimeSpan PresetLength = TimeSpan.FromSeconds(4);

        private TimeSpan _currentPosition;
        private ReadOnlyCollection<Matrix> _boneTransforms;

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < bones.Length; i++)
            {
                bones[i] = Matrix.Identity;
            }
            _boneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        public TimeSpan Length
        {
            get { return PresetLength; }
        }

        public TimeSpan CurrentPosition
        {
            get { return _currentPosition; }
            set { _currentPosition = value; }
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return _boneTransforms; }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        /// <summary>
        /// Moves the position on by elapsedAnimationTime; a looping animation wraps, another stops at its end.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            _currentPosition += elapsedAnimationTime;
            if (_currentPosition >= Length)
            {
                _currentPosition = loop ? TimeSpan.FromTicks(_currentPosition.Ticks % Length.Ticks) : Length;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Holds the camera and light settings of an avatar; draws nothing.
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        private AvatarDescription _description;

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
            if (avatarDescription == null)
            {
                throw new ArgumentNullException("avatarDescription");
            }
            _description = avatarDescription;
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }

        /// <summary>
        /// There is nothing to load, so a renderer is ready until it is disposed.
        /// </summary>
        public bool IsLoaded
        {
            get { return !IsDisposed; }
        }

        private bool IsDisposed { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("AvatarRenderer");
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
