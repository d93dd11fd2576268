// Plain stand-in for the Torque X engine (not rebuilt): one item queued for drawing, and the
// interface of items that draw themselves.
using GarageGames.Torque.Materials;

namespace GarageGames.Torque.RenderManager
{
    public class RenderInstance
    {
        public enum RenderInstanceType
        {
            TwoD
        }

        public RenderInstanceType Type { get; set; }
        public RenderMaterial Material { get; set; }
        public int PrimitiveCount { get; set; }
        public int VertexCount { get; set; }
    }

    /// <summary>
    /// A render instance that draws itself: the engine calls Render when it reaches it in the
    /// queue.
    /// </summary>
    public interface ISelfRendered
    {
        void Render();
        void Dispose();
    }
}
