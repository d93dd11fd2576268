/*
 * Base for game-logic states; each subclass supplies its own per-step Update.
 */
namespace Fensavex.Framework.GameLogic
{
    public abstract class BaseState
    {
        public abstract void Update();
    }
}
