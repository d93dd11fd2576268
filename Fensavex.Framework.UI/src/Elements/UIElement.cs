/*
 * UIControl that draws itself as one textured quad. Changing the material or the region index
 * marks the quad dirty. OnBeforeRender then reloads the region's texture coordinates and builds
 * the object-to-world matrix from the actual size, scale, rotation, position and layer depth. It
 * also refills the vertex buffer, and Render draws the quad with that matrix, the actual opacity
 * and the base color. Nothing is built or drawn while there is no material or the element is
 * hidden or not renderable.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Core;
using GarageGames.Torque.XNA;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.SceneGraph;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Serialization;

namespace Fensavex.Framework.UI.Elements
{
    public class UIElement : UIControl
    {
        /// <summary>
        /// Set by material and region changes and cleared by each rebuild in OnBeforeRender, so
        /// region coordinates are fetched only after a change.
        /// </summary>
        protected bool _materialDirty;
        protected int _materialRegionIndex;
        protected T2DQuad _quad;
        /// <summary>
        /// Computed in OnBeforeRender and used by Render in the same frame.
        /// </summary>
        protected Matrix _objToWorld;

        public UIElement()
        {
            _materialDirty = false;
            _materialRegionIndex = 0;
            _quad = new T2DQuad();
            _quad.IgnoreTextureCoordsUpdate = true;
        }

        #region Torque overloads

        public override void OnBeforeRender()      
        {
            if (_quad.Material != null && Visible && Renderable)
            {
                // Half of the scaled size becomes the scale factor; for ActualSize 200x100 at
                // scale 1 the quad is scaled by 100 and 50.
                Vector2 scaledSize = Vector2.Multiply(ActualSize * ActualScale, 0.5f);
                _objToWorld = Matrix.Identity;

                Matrix scale = Matrix.CreateScale(new Vector3(scaledSize.X, scaledSize.Y, 1f));
                Matrix translation = Matrix.CreateTranslation(new Vector3(ActualPosition.X, ActualPosition.Y, LayerDepth));
                Matrix rotation = Matrix.CreateRotationZ(MathHelper.ToRadians(ActualRotation));

                _quad.FlipX = FlipX;
                _quad.FlipY = FlipY;
                if (_materialDirty)
                    _quad.TextureCoordinates = _quad.Material.GetRegionCoords(MaterialRegionIndex);
                // With XNA's row-vector matrices this order scales first, then rotates about the
                // local origin, then moves to ActualPosition at LayerDepth.
                _objToWorld = scale * rotation * translation;
                // The vertex buffer is refilled on every frame while the quad is drawable, not
                // only when dirty.
                _quad.CreateAndFillVB();
                _materialDirty = false;
            }
            base.OnBeforeRender ();
        }

        public override void Render(SceneRenderState srs)
        {
            if (_quad.Material != null && Visible && Renderable)
            {
                _quad.Render(_objToWorld, ActualOpacity, BaseColor, srs);
            }
            base.Render(srs);
        }

        #endregion

        #region Properties

        public RenderMaterial Material
        {
            get { return _quad.Material; }
            set
            {
                _quad.Material = value;
                _materialDirty = true;
            }
        }

        public string MaterialName
        {
            // An empty string, not null, stands for no material, so assigning an empty name while
            // no material is set does no lookup.
            get { return (Material == null) ? string.Empty : Material.Name; }
            set
            {
                if (MaterialName != value)
                {
                    // A name that finds nothing, or finds an object that is not a RenderMaterial,
                    // sets Material to null, and the quad is then not drawn.
                    RenderMaterial material = TorqueObjectDatabase.Instance.FindObject(value) as RenderMaterial;
                    Material = material;
                }
            }
        }

        public int MaterialRegionIndex
        {
            get { return _materialRegionIndex; }
            set
            {
                _materialRegionIndex = value;
                _materialDirty = true;
            }
        }
        #endregion

        /// <summary>
        /// Frees the quad before base teardown; FensavexVideoPlayer stops and disposes its player
        /// first and then calls this.
        /// </summary>
        public override void FensavexDispose()
        {
            _quad.Dispose();
            base.FensavexDispose();
        }

        #region FieldData

        /// <summary>
        /// Changes go through the properties, so each one marks the quad dirty.
        /// </summary>
        public override void SetProperty(string propName, object propValue)
        {
            switch (propName)
            {
                case "Material":
                    Material = (RenderMaterial)propValue;
                    break;

                case "MaterialName":
                    MaterialName = (string)propValue;
                    break;

                case "MaterialRegionIndex":
                    MaterialRegionIndex = (int)propValue;
                    break;

                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        public override object GetProperty(string propName)
        {
            switch (propName)
            {
                case "Material":
                    return Material;

                case "MaterialName":
                    return MaterialName;

                case "MaterialRegionIndex":
                    return MaterialRegionIndex;

                default:
                    return base.GetProperty(propName);
            }
        }

        #endregion
    }
}
