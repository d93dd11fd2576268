// Plain stand-in for the Torque X engine (not rebuilt): a 2D scene object. The engine calls
// Render on each registered visible one every frame.
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.SceneGraph;

namespace GarageGames.Torque.T2D
{
    public class T2DSceneObject : TorqueObject
    {
        public T2DSceneObject()
        {
            Visible = true;
            VisibilityLevel = 1.0f;
        }

        public Vector2 Position { get; set; }

        /// <summary>
        /// Rotation in degrees.
        /// </summary>
        public float Rotation { get; set; }

        public Vector2 Size { get; set; }

        /// <summary>
        /// Only visible objects are rendered.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Opacity, 1 by default.
        /// </summary>
        public float VisibilityLevel { get; set; }

        public int Layer { get; set; }
        public float LayerDepth { get; set; }
        public bool FlipX { get; set; }
        public bool FlipY { get; set; }

        /// <summary>
        /// Rotation about the centre, then translation to Position.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                return Matrix.CreateRotationZ(MathHelper.ToRadians(Rotation)) *
                    Matrix.CreateTranslation(Position.X, Position.Y, 0.0f);
            }
        }

        public bool IsMounted
        {
            get { return MountedTo != null; }
        }

        /// <summary>
        /// Draws the object; the base draws nothing.
        /// </summary>
        public virtual void Render(SceneRenderState srs)
        {
        }

        // Plain values with no engine behind them; UIContainer.GetProperty reads them only to box
        // them.
        public T2DSceneGraph SceneGraph { get; set; }
        public uint LayerMask { get; set; }
        public int LayerOrder { get; set; }
        public Vector2 SortPoint { get; set; }
        public object Physics { get; set; }
        public object Collision { get; set; }
        public object WorldLimit { get; set; }
        public object LinkPoints { get; set; }
        public T2DSceneObject MountedTo { get; set; }
        public bool IsOwnedByMount { get; set; }
        public bool TrackMountRotation { get; set; }
        public bool InheritMountFlip { get; set; }
        public bool InheritMountVisibility { get; set; }
        public float MountForce { get; set; }
        public bool UseMountForce { get; set; }
        public bool CollisionsEnabled { get; set; }
        public bool TickStarted { get; set; }
        public bool TickInProgress { get; set; }
        public bool InSceneContainer { get; set; }
        public bool PickingAllowed { get; set; }
        public Rectangle WorldClipRectangle { get; set; }
        public Rectangle WorldCollisionClipRectangle { get; set; }
        public object SceneContainerData { get; set; }
        public bool IsSpatialDirty { get; set; }
        public bool CreateWithPhysics { get; set; }
        public bool CreateWithCollision { get; set; }
        public bool CreateWithWorldLimit { get; set; }
        public bool CreateWithLinkPoints { get; set; }
    }
}
