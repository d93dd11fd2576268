using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Fensavex.Framework.Core;
using Fensavex.Framework.Core.Leaderboards;
using Fensavex.Framework.Event;
using Fensavex.Framework.Networking;
using Fensavex.Framework.Players;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class LeaderboardTests
    {
        /// <summary>
        /// A profile signed in on the stand-in under a new gamertag, so its settings start empty;
        /// Dispose signs it out and deletes its settings file.
        /// </summary>
        public class FreshProfile : IDisposable
        {
            private readonly GameFixture _game;

            public FreshProfile(GameFixture game, PlayerIndex index, string prefix)
            {
                _game = game;
                Index = index;
                Gamertag = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
                GamerServicesComponent.SimulateSignIn(Index, Gamertag);
            }

            public PlayerIndex Index { get; private set; }
            public string Gamertag { get; private set; }

            public SignedInGamer Gamer
            {
                get { return SynchronizationTests.OtherMachine.SignedIn(_game, Index); }
            }

            public void WaitUntilLoaded()
            {
                IUserSettingsService settings = _game.Service<IUserSettingsService>();
                IGamerContainer gamers = _game.Service<IGamerContainer>();
                Assert.True(_game.RunUntil(() => gamers.IsSignedInGamer(Gamertag) && settings.AreSettingsReady(Index), 120));
            }

            /// <summary>
            /// Signs out and in again: the settings come back from the storage device.
            /// </summary>
            public void SignInAgain()
            {
                SignOut();
                GamerServicesComponent.SimulateSignIn(Index, Gamertag);
                WaitUntilLoaded();
            }

            private void SignOut()
            {
                IUserSettingsService settings = _game.Service<IUserSettingsService>();
                GamerServicesComponent.SimulateSignOut(Index);
                Assert.True(_game.RunUntil(() => !_game.Service<IGamerContainer>().IsSignedInGamer(Index) && !settings.AreSettingsReady(Index), 60));
                _game.RunFrames(2);
            }

            public void Dispose()
            {
                SignOut();
                IConfigurationService config = _game.Service<IConfigurationService>();
                StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                using (StorageContainer container = device.OpenContainer(config.GetString("ContainerName")))
                {
                    File.Delete(Path.Combine(container.Path, string.Format(config.GetString("ProfileName"), Gamertag)));
                }
            }
        }

        private readonly GameFixture _game;

        public LeaderboardTests(GameFixture game)
        {
            _game = game;
        }

        private static PlayerContainerTests.PlainPlayer Player(string name)
        {
            return new PlayerContainerTests.PlainPlayer(0, name);
        }

        private LeaderboardRecord[] Read(SynchronizationTests.OtherMachine events, PlayerIndex index, int board)
        {
            _game.Service<ILeaderboardService>().BeginReadLeaderboardData(index, board, this);
            LeaderboardDataReadyArgs ready = events.Heard<LeaderboardDataReadyArgs>(LeaderboardEvent.Leaderboard_DataReady);
            Assert.Equal(index, ready.PlayerIndex);
            Assert.Equal(board, ready.LeaderboardId);
            return ready.Records;
        }

        private static Dictionary<string, object> Stats(LeaderboardRecord[] records)
        {
            Dictionary<string, object> stats = new Dictionary<string, object>();
            foreach (LeaderboardRecord record in records)
            {
                stats.Add(record.GamerTag, record.GamerStats);
            }
            return stats;
        }

        [Fact]
        public void StatsWrittenAfterTheSettingsLoadAreReadBackPersistedAndCutToTheBoardsRows()
        {
            ILeaderboardService boards = _game.Service<ILeaderboardService>();
            using (SynchronizationTests.OtherMachine events = new SynchronizationTests.OtherMachine(_game, LeaderboardEvent.Leaderboard_DataReady, UserSettingsEvents.UserSettingsSaveResult))
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            {
                Assert.Equal(2, boards.GetLeaderboardCount());
                Assert.Equal(10, boards.GetLeaderboardById(1).MaxNumberOfRows);

                // Asked before the settings have loaded, answered once they have.
                boards.BeginReadLeaderboardData(profile.Index, 2, this);
                LeaderboardDataReadyArgs first = events.Heard<LeaderboardDataReadyArgs>(LeaderboardEvent.Leaderboard_DataReady, null, 120);
                Assert.NotNull(first);
                Assert.Equal(2, first.LeaderboardId);
                Assert.Same(this, first.Sender);
                Assert.Empty(first.Records);
                Assert.Equal(10, first.MaxNumberOfRows);

                for (int i = 0; i < 12; i++)
                {
                    boards.WriteStats(profile.Index, Player("G" + i), 1, (i * 5) % 12 * 10);
                }
                boards.WriteStats(profile.Index, Player("G0"), 1, 55);
                boards.WriteStats(profile.Index, Player(profile.Gamertag), new Dictionary<int, IComparable> { { 2, 300 } });
                Dictionary<string, object> written = Stats(Read(events, profile.Index, 1));
                Assert.Equal(12, written.Count);
                Assert.Equal(55, written["G0"]);
                Assert.Equal(50, written["G1"]);

                boards.PersistStats(profile.Index);
                Assert.True(events.Heard<UserSettingsEventArgs>(UserSettingsEvents.UserSettingsSaveResult).Result);
                profile.SignInAgain();
                LeaderboardRecord[] kept = Read(events, profile.Index, 1);
                Assert.Equal(new object[] { 10, 20, 30, 40, 50, 55, 60, 70, 80, 90 }, Array.ConvertAll(kept, r => (object)r.GamerStats));
                Assert.Equal(300, Stats(Read(events, profile.Index, 2))[profile.Gamertag]);
            }
        }
    }
}
