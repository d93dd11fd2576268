/*
 * Notified when a Torque component is added to or removed from the host.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.RenderManager;

namespace Fensavex.Framework.UI
{
    public interface ITorqueComponentHost
    {
        void OnComponentAdded(TorqueComponent component);
        void OnComponentRemoved(TorqueComponent component);
    }
}
