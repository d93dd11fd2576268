/*
 * Abstract contract for game logic: setup from an untyped context, repeated updates, and
 * per-player stats writing.
 */
using Fensavex.Framework.Players;

namespace Fensavex.Framework.GameLogic
{
    public abstract class BaseLogic
    {
        public abstract void Update();
        public abstract bool Initialize(object context);
        public abstract void OnPlayerWriteStats(IPlayer player);
    }
}
