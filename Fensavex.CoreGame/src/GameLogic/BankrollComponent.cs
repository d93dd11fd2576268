using Microsoft.Xna.Framework;

namespace Fensavex.Game.Poker.GameLogic.Bankroll
{
    /// <summary>
    /// The player's bankroll service; the game registers it, no member is called yet.
    /// </summary>
    public interface IBankrollService
    {
    }

    public class BankrollComponent : GameComponent, IBankrollService
    {
        public BankrollComponent(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }
    }
}
