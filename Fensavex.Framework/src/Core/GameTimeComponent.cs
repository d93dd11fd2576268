/*
 * Keeps the GameTime from the latest Update so other code can read it through IGameTimeService.
 */
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
  #region Class representing GameTime component
  public class GameTimeComponent : GameComponent, IGameTimeService
  {
    #region Constructors
    public GameTimeComponent(Game game)
      : base(game)
    {
    }
    #endregion

    #region Public members
    public override void Initialize()
    {
      base.Initialize();
    }

    public override void Update(GameTime gameTime)
    {
      _gameTime = gameTime;
      base.Update(gameTime);
    }

    public GameTime GetCurrentGameTime()
    {
      return _gameTime;
    }

    public float GetCurrentGameTimeFloat()
    {
      // Converts total game time to seconds, so 2500 ms gives 2.5f; before the first Update
      // _gameTime is null and this throws.
      return (float)(_gameTime.TotalGameTime.TotalMilliseconds / 1000.0);
    }
    #endregion

    #region Private members
    private GameTime _gameTime;
    #endregion
  }
  #endregion
}
