/*
 * Checks that the game time service reports the clock of the most recent frame. After one more
 * frame, the elapsed step is positive, the total has grown by at least that step, and the float
 * accessor matches the total in seconds.
 */
using System;
using Fensavex.Framework.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class GameTimeTests
    {
        private readonly GameFixture _game;

        public GameTimeTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void GameTimeIsTheClockOfTheLastFrame()
        {
            IGameTimeService gameTime = _game.Service<IGameTimeService>();
            TimeSpan before = gameTime.GetCurrentGameTime().TotalGameTime;

            _game.Game.RunOneFrame();
            GameTime now = gameTime.GetCurrentGameTime();

            // A frame runs one Update or more (catching up), each a step of ElapsedGameTime.
            Assert.True(now.ElapsedGameTime > TimeSpan.Zero);
            Assert.True(now.TotalGameTime >= before + now.ElapsedGameTime);
            // Compared to three decimal places, since the float value carries less precision than
            // the TimeSpan.
            Assert.Equal((float)now.TotalGameTime.TotalSeconds, gameTime.GetCurrentGameTimeFloat(), 3);
        }
    }
}
