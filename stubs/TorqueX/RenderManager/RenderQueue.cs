// Plain stand-in for the Torque X engine (not rebuilt): the render instances added during one
// frame. Only self-rendered instances are drawn; the engine's own renderer is not rebuilt.
using System.Collections.Generic;

namespace GarageGames.Torque.RenderManager
{
    public class RenderQueue
    {
        private List<RenderInstance> _instances = new List<RenderInstance>();

        public void AddInstance(RenderInstance instance)
        {
            _instances.Add(instance);
        }

        /// <summary>
        /// Calls Render on the queued self-rendered instances in the order they were added, then
        /// empties the queue.
        /// </summary>
        internal void RenderQueued()
        {
            RenderInstance[] instances = _instances.ToArray();
            _instances.Clear();
            foreach (RenderInstance instance in instances)
            {
                ISelfRendered selfRendered = instance as ISelfRendered;
                if (selfRendered != null)
                {
                    selfRendered.Render();
                }
            }
        }
    }
}
