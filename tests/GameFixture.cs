using System;
using Fensavex.Framework.Core;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The real program, started once for the whole test run (GameServiceHelper.Game is static):
    /// created as Game.Main creates it and driven frame by frame.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Fensavex.CoreGame.Game Game { get; private set; }

        public GameFixture()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Game = new Fensavex.CoreGame.Game();
            Game.RunOneFrame();
        }

        /// <summary>
        /// Runs frames until the condition holds; false when it does not within the frame count.
        /// </summary>
        public bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; ++i)
            {
                if (condition())
                {
                    return true;
                }
                Game.RunOneFrame();
            }
            return condition();
        }

        public void RunFrames(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                Game.RunOneFrame();
            }
        }

        public T Service<T>()
        {
            return GameServices<T>.GetService();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
