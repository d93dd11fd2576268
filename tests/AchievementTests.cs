/*
 * Tests that an achievement award is recorded, announced and kept only as the game allows: once
 * per profile, deferred until the profile has loaded, and saved only outside the trial. Each test
 * signs in a new profile as player three with LeaderboardTests.FreshProfile and listens for game
 * events with SynchronizationTests.OtherMachine. Heard returns the event arguments that were
 * received. The tests share one game through the "Game" collection, so any test that changes
 * global state, such as trial mode, must put it back.
 */
using System;
using Fensavex.Framework.Achievements;
using Fensavex.Framework.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class AchievementTests
    {
        private readonly GameFixture _game;

        public AchievementTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Reads the awards saved in the player's user settings under "__Achievements__". Checking
        /// this shows what would survive a new sign-in, not just what is held in memory.
        /// </summary>
        private UserAchievement[] Stored(PlayerIndex index)
        {
            UserAchievement[] stored = null;
            _game.Service<IUserSettingsService>().Get<UserAchievement[]>(index, "__Achievements__", ref stored);
            return stored;
        }

        [Fact]
        public void AnAwardForASignedInPlayerIsRecordedOnceAnnouncedAndSavedInTheFullGame()
        {
            IAchievementBank bank = _game.Service<IAchievementBank>();
            IUserAchievementManager achievements = _game.Service<IUserAchievementManager>();
            // The bank holds two achievements, and ID 2 sits at index 1, so IDs and indexes are
            // not interchangeable.
            Assert.Equal(2, bank.TotalAchievementCount);
            Assert.Equal(1, bank.FindAchievementIndex(2));
            Assert.Equal("Achievement_RoyalFlush_Short", bank.GetAchievementDescription(2u).ShortDescription);

            using (SynchronizationTests.OtherMachine events = new SynchronizationTests.OtherMachine(_game, AchievementEvents.AchievementAwarded, UserSettingsEvents.UserSettingsSaveResult))
            using (LeaderboardTests.FreshProfile profile = new LeaderboardTests.FreshProfile(_game, PlayerIndex.Three, "Ach"))
            {
                profile.WaitUntilLoaded();
                Assert.True(achievements.AreAchievementsLoaded(profile.Index));
                Assert.False(achievements.IsAchievementAwarded(profile.Index, 1));
                // Trial mode is off only inside this try block. The finally block turns it back
                // on, because the other tests in the shared game expect the trial, as
                // InTheTrialAnAwardIsAnnouncedButNotSaved asserts.
                Guide.SimulateTrialMode = false;
                try
                {
                    _game.RunFrames(1);
                    Assert.True(achievements.AwardAchievement(profile.Index, 1, null, null));
                    // Right after AwardAchievement the award is only pending. It becomes awarded,
                    // and stops being pending, once the AchievementAwarded event has been heard.
                    Assert.True(achievements.IsAchievementAwardPending(profile.Index, 1));
                    AchievementAwardedEventArgs awarded = events.Heard<AchievementAwardedEventArgs>(AchievementEvents.AchievementAwarded);
                    Assert.Equal(profile.Index, awarded.PlayerIndex);
                    Assert.Equal(1u, awarded.AchievementID);
                    Assert.True(achievements.IsAchievementAwarded(profile.Index, 1));
                    Assert.False(achievements.IsAchievementAwardPending(profile.Index, 1));
                    Assert.True((DateTime.Now - bank.GetAchievementDateAward(1, profile.Index)).TotalMinutes < 1);
                    // Outside the trial, the award is followed by a successful user-settings save.
                    Assert.True(events.Heard<UserSettingsEventArgs>(UserSettingsEvents.UserSettingsSaveResult).Result);

                    // Earned once: awarding it again neither records nor announces it again.
                    Assert.False(achievements.AwardAchievement(profile.Index, 1, null, null));
                    // The extra arguments make Heard return null when no event arrives, rather
                    // than fail. This shows that the second award was not announced.
                    Assert.Null(events.Heard<AchievementAwardedEventArgs>(AchievementEvents.AchievementAwarded, null, 10));
                    Assert.Single(Stored(profile.Index));

                    // Signing in again makes the award come back from the saved settings, so
                    // exactly one stored entry proves it was saved once.
                    profile.SignInAgain();
                    Assert.True(achievements.IsAchievementAwarded(profile.Index, 1));
                    Assert.Equal(1u, Assert.Single(Stored(profile.Index)).AchievementID);
                }
                finally
                {
                    Guide.SimulateTrialMode = true;
                    _game.RunFrames(1);
                }
            }
        }

        [Fact]
        public void AnAwardAskedBeforeTheProfileHasLoadedIsAnnouncedOnceItHas()
        {
            IUserAchievementManager achievements = _game.Service<IUserAchievementManager>();
            using (SynchronizationTests.OtherMachine events = new SynchronizationTests.OtherMachine(_game, AchievementEvents.AchievementAwarded))
            using (LeaderboardTests.FreshProfile profile = new LeaderboardTests.FreshProfile(_game, PlayerIndex.Three, "Ach"))
            {
                Assert.False(achievements.AreAchievementsLoaded(profile.Index));
                // An award asked for before the profile has loaded is still accepted. Its
                // announcement follows only after loading.
                Assert.True(achievements.AwardAchievement(profile.Index, 2, null, null));
                profile.WaitUntilLoaded();
                Assert.Equal(2u, events.Heard<AchievementAwardedEventArgs>(AchievementEvents.AchievementAwarded).AchievementID);
                Assert.True(achievements.IsAchievementAwarded(profile.Index, 2));
            }
        }

        [Fact]
        public void InTheTrialAnAwardIsAnnouncedButNotSaved()
        {
            IUserAchievementManager achievements = _game.Service<IUserAchievementManager>();
            using (SynchronizationTests.OtherMachine events = new SynchronizationTests.OtherMachine(_game, AchievementEvents.AchievementAwarded))
            using (LeaderboardTests.FreshProfile profile = new LeaderboardTests.FreshProfile(_game, PlayerIndex.Three, "Ach"))
            {
                profile.WaitUntilLoaded();
                Assert.True(Guide.IsTrialMode);
                achievements.AwardAchievement(profile.Index, 2, null, null);
                Assert.Equal(2u, events.Heard<AchievementAwardedEventArgs>(AchievementEvents.AchievementAwarded).AchievementID);
                Assert.True(achievements.IsAchievementAwarded(profile.Index, 2));

                profile.SignInAgain();
                // After a new sign-in, the trial award is gone because it was never saved.
                Assert.False(achievements.IsAchievementAwarded(profile.Index, 2));
            }
        }
    }
}
