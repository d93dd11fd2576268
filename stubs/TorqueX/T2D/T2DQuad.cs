// Plain stand-in for the Torque X engine (not rebuilt): a textured quad. The engine's renderer is
// not rebuilt, so the quad keeps its settings and draws nothing.
using System;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Materials;
using GarageGames.Torque.SceneGraph;

namespace GarageGames.Torque.T2D
{
    public class T2DQuad : IDisposable
    {
        public RenderMaterial Material { get; set; }
        public bool IgnoreTextureCoordsUpdate { get; set; }
        public bool FlipX { get; set; }
        public bool FlipY { get; set; }

        /// <summary>
        /// Region of the material's texture, as from RenderMaterial.GetRegionCoords.
        /// </summary>
        public Vector4 TextureCoordinates { get; set; }

        /// <summary>
        /// No vertex buffer is made: the quad draws nothing.
        /// </summary>
        public void CreateAndFillVB()
        {
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public void Render(Matrix objToWorld, float opacity, Vector4 color, SceneRenderState srs)
        {
        }

        public void Dispose()
        {
        }
    }
}
