// Plain stand-in for the Torque X engine (not rebuilt): a material, found by name in the
// TorqueObjectDatabase, and a material holding one texture.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.Materials
{
    public class RenderMaterial : TorqueObject
    {
        /// <summary>
        /// Texture coordinates (left, top, right, bottom) of a region. A plain material has one
        /// region, the whole texture, whatever the index.
        /// </summary>
        public virtual Vector4 GetRegionCoords(int regionIndex)
        {
            return new Vector4(0.0f, 0.0f, 1.0f, 1.0f);
        }
    }

    public class SimpleMaterial : RenderMaterial
    {
        private Resource<Texture2D> _texture;

        /// <summary>
        /// effectName names the effect the material would draw with; the stand-in draws nothing,
        /// so no effect is loaded.
        /// </summary>
        public SimpleMaterial(string effectName)
        {
            _texture = new Resource<Texture2D>(null);
        }

        /// <summary>
        /// The texture; empty until one is set.
        /// </summary>
        public Resource<Texture2D> Texture
        {
            get { return _texture; }
        }

        /// <summary>
        /// Null empties the material.
        /// </summary>
        public void SetTexture(Texture2D texture)
        {
            _texture = new Resource<Texture2D>(new InternalResource<Texture2D>(texture));
        }

        /// <summary>
        /// Drops the texture; the material does not own it.
        /// </summary>
        public void Dispose()
        {
            _texture = new Resource<Texture2D>(null);
        }
    }
}
