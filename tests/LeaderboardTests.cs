/*
 * Tests the leaderboard service against the game fixture. The tests cover writing and reading
 * stats for a profile signed in under a fresh gamertag, cutting boards to their row limit, and
 * persisting them through the user settings and loading them back. They also cover emptying boards
 * whose period has passed and syncing boards with the host of a session joined through
 * SynchronizationTests.OtherMachine. FreshProfile gives a test a profile whose settings start
 * empty and deletes its settings file afterward. Read starts a board read and returns the records
 * of the DataReady event that answers it. The sync messages use the framework's internal types, so
 * SyncArgs, SyncRecords, Board and Gamertags build and read them by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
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
    /// <summary>
    /// In the "Game" collection the tests share one GameFixture and never run in parallel with the
    /// collection's other tests; this matters because several of them sign in PlayerIndex.Two and
    /// join sessions on the same game.
    /// </summary>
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
                // The gamertag is the prefix plus the first eight characters of a GUID in "N"
                // format, so "Lb" gives a ten-character gamertag that no earlier settings file
                // matches.
                Gamertag = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
                GamerServicesComponent.SimulateSignIn(Index, Gamertag);
            }

            public PlayerIndex Index { get; private set; }
            public string Gamertag { get; private set; }

            public SignedInGamer Gamer
            {
                // Looked up again on each get through OtherMachine.SignedIn for this profile's
                // index.
                get { return SynchronizationTests.OtherMachine.SignedIn(_game, Index); }
            }

            public void WaitUntilLoaded()
            {
                IUserSettingsService settings = _game.Service<IUserSettingsService>();
                IGamerContainer gamers = _game.Service<IGamerContainer>();
                // Waits, with a limit of 120, until the gamer container knows the gamertag and the
                // settings for this index are ready.
                Assert.True(_game.RunUntil(() => gamers.IsSignedInGamer(Gamertag) && settings.AreSettingsReady(Index), 120));
                // The load result reaches the other components on the next frames.
                _game.RunFrames(2);
            }

            /// <summary>
            /// Signs out and in again: the settings come back from the storage device.
            /// </summary>
            public void SignInAgain()
            {
                // Signing out first drops the loaded settings, so the next sign-in has to read
                // them back from the device.
                SignOut();
                GamerServicesComponent.SimulateSignIn(Index, Gamertag);
                WaitUntilLoaded();
            }

            private void SignOut()
            {
                IUserSettingsService settings = _game.Service<IUserSettingsService>();
                GamerServicesComponent.SimulateSignOut(Index);
                // Waits until the gamer has left the container and the index's settings are no
                // longer ready, then runs two frames as WaitUntilLoaded does.
                Assert.True(_game.RunUntil(() => !_game.Service<IGamerContainer>().IsSignedInGamer(Index) && !settings.AreSettingsReady(Index), 60));
                _game.RunFrames(2);
            }

            public void Dispose()
            {
                SignOut();
                IConfigurationService config = _game.Service<IConfigurationService>();
                // Starting the storage device selector and ending it at once gives a device. The
                // file deleted is the ProfileName format filled with the gamertag, inside the
                // container named by ContainerName.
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
            // A plain player with ID 0. WriteStats records it under this name, as the reads keyed
            // by "G0", "Carol" and the profile's gamertag show.
            return new PlayerContainerTests.PlainPlayer(0, name);
        }

        private LeaderboardRecord[] Read(SynchronizationTests.OtherMachine events, PlayerIndex index, int board)
        {
            // This test class is the sender. The DataReady is heard through the OtherMachine
            // passed in, and it must answer this index and board before its records are returned.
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
                // Dictionary.Add throws on a repeated key, so building the map also checks that a
                // board holds each gamertag only once.
                stats.Add(record.GamerTag, record.GamerStats);
            }
            return stats;
        }

        /// <summary>
        /// The sync messages' types are the framework's own (internal): the other machine builds
        /// and reads them by name.
        /// </summary>
        private static EventComponentArgs SyncArgs(string kind, Hashtable records)
        {
            // kind is "Initiate", "DataReady" or "DataNeeded" in these tests, naming types such as
            // LeaderboardSyncDataReadyArgs.
            Type type = typeof(LeaderboardRecord).Assembly.GetType("Fensavex.Framework.Core.Leaderboards.LeaderboardSync" + kind + "Args");
            // Passing true lets Activator use a non-public constructor.
            EventComponentArgs args = (EventComponentArgs)Activator.CreateInstance(type, true);
            type.GetProperty("GamerTag").SetValue(args, "");
            type.GetProperty("Records").SetValue(args, records);
            return args;
        }

        private static Array SyncRecords(params object[] gamertagsAndDates)
        {
            Type type = typeof(LeaderboardRecord).Assembly.GetType("Fensavex.Framework.Core.Leaderboards.LeaderboardSyncRecord");
            // The arguments come in pairs of gamertag then last sync date, so ("Eve", d1, "Carol",
            // d2) gives two records; integer division drops an odd trailing argument.
            Array records = Array.CreateInstance(type, gamertagsAndDates.Length / 2);
            for (int i = 0; i < records.Length; i++)
            {
                object record = Activator.CreateInstance(type);
                type.GetProperty("GamerTag").SetValue(record, gamertagsAndDates[2 * i]);
                type.GetProperty("LastSyncDate").SetValue(record, gamertagsAndDates[2 * i + 1]);
                records.SetValue(record, i);
            }
            return records;
        }

        private static LeaderboardRecord Record(string gamertag, int stats, DateTime lastSync)
        {
            LeaderboardRecord record = new LeaderboardRecord();
            record.GamerTag = gamertag;
            record.GamerStats = stats;
            record.LastSyncDate = lastSync;
            return record;
        }

        private static object Board(EventComponentArgs args, int board)
        {
            // Returns one board's entry from a sync message's Records table. Its type depends on
            // the message: LeaderboardRecord arrays in updates, sync-record arrays in an Initiate,
            // and gamertag arrays in DataNeeded.
            return ((Hashtable)args.GetType().GetProperty("Records").GetValue(args))[board];
        }

        private static string[] Gamertags(Array records)
        {
            string[] gamertags = new string[records.Length];
            for (int i = 0; i < records.Length; i++)
            {
                object record = records.GetValue(i);
                // Gamertags of sync records are read by reflection, since their type is internal.
                gamertags[i] = (string)record.GetType().GetProperty("GamerTag").GetValue(record);
            }
            return gamertags;
        }

        private LocalNetworkGamer LocalGamerOf(NetworkSession session, PlayerIndex index)
        {
            foreach (LocalNetworkGamer gamer in session.LocalGamers)
            {
                if (gamer.SignedInGamer.PlayerIndex == index)
                {
                    return gamer;
                }
            }
            // Null when no local gamer of the session is signed in at that index.
            return null;
        }

        [Fact]
        public void StatsWrittenAfterTheSettingsLoadAreReadBackPersistedAndCutToTheBoardsRows()
        {
            ILeaderboardService boards = _game.Service<ILeaderboardService>();
            using (SynchronizationTests.OtherMachine events = new SynchronizationTests.OtherMachine(_game, LeaderboardEvent.Leaderboard_DataReady, UserSettingsEvents.UserSettingsSaveResult))
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            {
                // The fixture's configuration has four boards, and board 1 keeps at most ten rows.
                Assert.Equal(4, boards.GetLeaderboardCount());
                Assert.Equal(10, boards.GetLeaderboardById(1).MaxNumberOfRows);

                // Asked before the settings have loaded, answered once they have.
                boards.BeginReadLeaderboardData(profile.Index, 2, this);
                // Waits with a limit of 120; a null would mean no answer came. The answer echoes
                // this test as sender and board 2's ten-row limit, with no records yet.
                LeaderboardDataReadyArgs first = events.Heard<LeaderboardDataReadyArgs>(LeaderboardEvent.Leaderboard_DataReady, null, 120);
                Assert.NotNull(first);
                Assert.Equal(2, first.LeaderboardId);
                Assert.Same(this, first.Sender);
                Assert.Empty(first.Records);
                Assert.Equal(10, first.MaxNumberOfRows);

                for (int i = 0; i < 12; i++)
                {
                    // (i * 5) % 12 takes each value from 0 to 11 once for i from 0 to 11, so the
                    // twelve gamers get the distinct scores 0 to 110 in steps of 10. For example,
                    // i = 1 gives 5 * 10 = 50 for G1, and G0 gets 0.
                    boards.WriteStats(profile.Index, Player("G" + i), 1, (i * 5) % 12 * 10);
                }
                // Rewriting G0 replaces its 0 with 55, so board 1 still holds twelve records.
                boards.WriteStats(profile.Index, Player("G0"), 1, 55);
                // The dictionary overload writes 300 to board 2 for the profile's own gamertag
                // only.
                boards.WriteStats(profile.Index, Player(profile.Gamertag), new Dictionary<int, IComparable> { { 2, 300 } });
                Dictionary<string, object> written = Stats(Read(events, profile.Index, 1));
                // Before persisting, board 1 holds all twelve records, two more than its ten rows.
                Assert.Equal(12, written.Count);
                Assert.Equal(55, written["G0"]);
                Assert.Equal(50, written["G1"]);

                boards.PersistStats(profile.Index);
                Assert.True(events.Heard<UserSettingsEventArgs>(UserSettingsEvents.UserSettingsSaveResult).Result);
                profile.SignInAgain();
                LeaderboardRecord[] kept = Read(events, profile.Index, 1);
                // After the save and the reload, board 1 is cut to ten rows. The two highest
                // scores, 100 and 110, are gone, and the rest come back in ascending order with 55
                // between 50 and 60.
                Assert.Equal(new object[] { 10, 20, 30, 40, 50, 55, 60, 70, 80, 90 }, Array.ConvertAll(kept, r => (object)r.GamerStats));
                Assert.Equal(300, Stats(Read(events, profile.Index, 2))[profile.Gamertag]);
            }
        }

        [Fact]
        public void BoardsWhosePeriodHasPassedSinceTheirLastResetAreEmptiedOnLoad()
        {
            ILeaderboardService boards = _game.Service<ILeaderboardService>();
            IUserSettingsService settings = _game.Service<IUserSettingsService>();
            using (SynchronizationTests.OtherMachine events = new SynchronizationTests.OtherMachine(_game, LeaderboardEvent.Leaderboard_DataReady, UserSettingsEvents.UserSettingsSaveResult))
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            {
                profile.WaitUntilLoaded();
                for (int board = 1; board <= 4; board++)
                {
                    // Ann gets 10, 20, 30 and 40 on boards 1 to 4, so each board holds one record
                    // before the reload.
                    boards.WriteStats(profile.Index, Player("Ann"), board, board * 10);
                }
                boards.PersistStats(profile.Index);
                Assert.True(events.Heard<UserSettingsEventArgs>(UserSettingsEvents.UserSettingsSaveResult).Result);

                // The boards were last reset: never 2000, week 8 days ago, month last month, year this January.
                DateTime now = DateTime.Now;
                // Each board's reset date is kept in the settings under "__LeaderboardResetDate__"
                // plus the board ID. The dates are overwritten after the persist and then saved.
                settings.Set(profile.Index, "__LeaderboardResetDate__1", new DateTime(2000, 1, 1));
                settings.Set(profile.Index, "__LeaderboardResetDate__2", now.AddDays(-8));
                // The first of this month minus one day is the last day of last month.
                settings.Set(profile.Index, "__LeaderboardResetDate__3", new DateTime(now.Year, now.Month, 1).AddDays(-1));
                settings.Set(profile.Index, "__LeaderboardResetDate__4", new DateTime(now.Year, 1, 1));
                // Saved through the persist service so the changed dates are on the device when
                // the profile signs in again.
                _game.Service<IUserSettingsPersistService>().Save(profile.Index);
                Assert.True(events.Heard<UserSettingsEventArgs>(UserSettingsEvents.UserSettingsSaveResult).Result);

                profile.SignInAgain();
                // Boards 1 and 4 keep Ann's record through the reload, while the load empties
                // boards 2 and 3.
                Assert.Single(Read(events, profile.Index, 1));
                Assert.Empty(Read(events, profile.Index, 2));
                Assert.Empty(Read(events, profile.Index, 3));
                Assert.Single(Read(events, profile.Index, 4));
            }
        }

        [Fact]
        public void ExpireControllersOfTheBoardsTellWhenTheirPeriodHasPassed()
        {
            ILeaderboardService boards = _game.Service<ILeaderboardService>();
            DateTime now = DateTime.Now;
            // Board 1's controller does not expire even for DateTime.MinValue.
            Assert.False(boards.GetLeaderboardById(1).ExpireController.IsExpired(DateTime.MinValue));
            Assert.False(boards.GetLeaderboardById(2).ExpireController.IsExpired(now));
            // Board 2: now has not expired, but eight days back has.
            Assert.True(boards.GetLeaderboardById(2).ExpireController.IsExpired(now.AddDays(-8)));
            Assert.False(boards.GetLeaderboardById(3).ExpireController.IsExpired(new DateTime(now.Year, now.Month, 1)));
            // Board 3: the first of this month has not expired, but a day in this month a year
            // earlier has.
            Assert.True(boards.GetLeaderboardById(3).ExpireController.IsExpired(new DateTime(now.Year - 1, now.Month, 28)));
            Assert.False(boards.GetLeaderboardById(4).ExpireController.IsExpired(new DateTime(now.Year, 1, 1)));
            // Board 4: January 1 of this year has not expired, but December 31 of last year has.
            Assert.True(boards.GetLeaderboardById(4).ExpireController.IsExpired(new DateTime(now.Year - 1, 12, 31)));
        }

        [Fact]
        public void BoardsSyncWithTheHostOfAnotherMachineWhenThisMachinesPlayerJoinsItsLobby()
        {
            ILeaderboardService boards = _game.Service<ILeaderboardService>();
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            using (SynchronizationTests.OtherMachine other = new SynchronizationTests.OtherMachine(_game, LeaderboardEvent.Leaderboard_DataReady))
            {
                profile.WaitUntilLoaded();
                boards.WriteStats(profile.Index, Player(profile.Gamertag), 1, 50);
                boards.WriteStats(profile.Index, Player("Carol"), 1, 30);
                // The profile's gamer is then found among the session's local gamers with
                // LocalGamerOf.
                NetworkSession session = other.Join("LbHost");
                LocalNetworkGamer local = LocalGamerOf(session, profile.Index);

                // The host's rules reach the player, who joins the lobby and offers its boards.
                other.Send(session.Host, local, NetworkEvent.NetworkDataRulesEvent, new NetworkDataRulesArgs(null));
                EventComponentArgs initiate = other.Received<EventComponentArgs>(session.Host, LeaderboardEvent.Leaderboard_Synchronization_Initiate);
                // The Initiate offers board 1's gamertags, the profile's then Carol's. Board 2,
                // never written, is offered as an empty array.
                Assert.Equal(new string[] { profile.Gamertag, "Carol" }, Gamertags((Array)Board(initiate, 1)));
                Assert.Empty((Array)Board(initiate, 2));

                // The host sends newer records (its word on this machine's own player does not count)
                // and asks for the player's own.
                DateTime now = DateTime.UtcNow;
                Hashtable update = new Hashtable();
                // Dave is new, Carol's 35 replaces her 30, and the host's 999 for the profile's
                // own gamertag is ignored, as the merged read below shows.
                update[1] = new LeaderboardRecord[] { Record("Dave", 70, now), Record("Carol", 35, now), Record(profile.Gamertag, 999, now) };
                other.Send(session.Host, local, LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, SyncArgs("DataReady", update));
                Hashtable needed = new Hashtable();
                needed[1] = new string[] { profile.Gamertag };
                // The host asks for board 1's record of the profile's gamertag.
                other.Send(session.Host, local, LeaderboardEvent.Leaderboard_Synchronization_DataNeeded, SyncArgs("DataNeeded", needed));

                // The reply is a DataUpdate to the host holding only that record, with its local
                // value 50.
                LeaderboardRecord[] sent = (LeaderboardRecord[])Board(other.Received<EventComponentArgs>(session.Host, LeaderboardEvent.Leaderboard_Synchronization_DataUpdate), 1);
                Assert.Equal(profile.Gamertag, Assert.Single(sent).GamerTag);
                Assert.Equal(50, sent[0].GamerStats);
                // Board 1 ends with three records: the profile's own 50, Carol's 35 and Dave's 70.
                Dictionary<string, object> merged = Stats(Read(other, profile.Index, 1));
                Assert.Equal(3, merged.Count);
                Assert.Equal(50, merged[profile.Gamertag]);
                Assert.Equal(35, merged["Carol"]);
                Assert.Equal(70, merged["Dave"]);
            }
        }

        [Fact]
        public void APeerStartingTheSyncIsSentWhatItLacksAndAskedForWhatThisMachineLacks()
        {
            ILeaderboardService boards = _game.Service<ILeaderboardService>();
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            using (SynchronizationTests.OtherMachine other = new SynchronizationTests.OtherMachine(_game))
            {
                profile.WaitUntilLoaded();
                boards.WriteStats(profile.Index, Player(profile.Gamertag), 1, 50);
                boards.WriteStats(profile.Index, Player("Carol"), 1, 30);
                NetworkSession session = other.Join("LbHost");

                Hashtable offered = new Hashtable();
                // Eve is offered with a current sync date. Carol is offered with a date in 2000,
                // older than this machine's record of her.
                offered[1] = SyncRecords("Eve", DateTime.UtcNow, "Carol", new DateTime(2000, 1, 1));
                other.Send(session.Host, LocalGamerOf(session, profile.Index), LeaderboardEvent.Leaderboard_Synchronization_Initiate, SyncArgs("Initiate", offered));

                // This machine sends the records the offer lacks or holds older: Carol's, whose
                // offered date is older, then the profile's, which was not offered. It then asks
                // for Eve's, which it lacks.
                LeaderboardRecord[] sent = (LeaderboardRecord[])Board(other.Received<EventComponentArgs>(session.Host, LeaderboardEvent.Leaderboard_Synchronization_DataUpdate), 1);
                Assert.Equal(new string[] { "Carol", profile.Gamertag }, Array.ConvertAll(sent, r => r.GamerTag));
                Assert.Equal(new string[] { "Eve" }, (string[])Board(other.Received<EventComponentArgs>(session.Host, LeaderboardEvent.Leaderboard_Synchronization_DataNeeded), 1));
            }
        }

        [Fact]
        public void APeerStartingTheSyncBeforeThisMachinesBoardsHaveLoadedIsNotAnswered()
        {
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            using (SynchronizationTests.OtherMachine other = new SynchronizationTests.OtherMachine(_game))
            {
                // The profile's device is slow, so its settings and boards are still loading.
                ManualResetEventSlim gate = new ManualResetEventSlim();
                // SlowDevice.Hold keeps the profile's device from finishing its load until gate is
                // set.
                UserSettingsTests.SlowDevice.Hold(_game, profile.Index, gate);
                try
                {
                    NetworkSession session = other.Join("LbHost");
                    Hashtable offered = new Hashtable();
                    offered[1] = SyncRecords("Eve", DateTime.UtcNow);
                    other.Send(session.Host, LocalGamerOf(session, profile.Index), LeaderboardEvent.Leaderboard_Synchronization_Initiate, SyncArgs("Initiate", offered));
                    // A null after a limit of 20 means no DataUpdate was sent in reply.
                    Assert.Null(other.Received<EventComponentArgs>(session.Host, LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, null, 20));
                    // Replies of a sync reaching the boards before they load are not taken either.
                    Hashtable update = new Hashtable();
                    update[1] = new LeaderboardRecord[] { Record("Eve", 70, DateTime.UtcNow) };
                    Hashtable needed = new Hashtable();
                    needed[1] = new string[] { "Eve" };
                    other.Send(session.Host, LocalGamerOf(session, profile.Index), LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, SyncArgs("DataReady", update));
                    other.Send(session.Host, LocalGamerOf(session, profile.Index), LeaderboardEvent.Leaderboard_Synchronization_DataNeeded, SyncArgs("DataNeeded", needed));
                    // Still no DataUpdate: the DataNeeded for Eve was not answered, and Eve's
                    // record from the update was not taken in.
                    Assert.Null(other.Received<EventComponentArgs>(session.Host, LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, null, 20));
                }
                finally
                {
                    // Set in finally, so the held load is released even when an assertion fails;
                    // WaitUntilLoaded then lets it finish before the profile is disposed.
                    gate.Set();
                }
                profile.WaitUntilLoaded();
            }
        }

        [Fact]
        public void SyncMessagesForAnotherMachinesPlayerAreLeftToThatMachine()
        {
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            using (SynchronizationTests.OtherMachine other = new SynchronizationTests.OtherMachine(_game, LeaderboardEvent.Leaderboard_DataReady))
            {
                profile.WaitUntilLoaded();
                NetworkSession session = other.Join("LbHost");
                // Players are found by the Id of their network gamer.
                IPlayer host = other.Players.FindPlayerByID(session.Host.Id);
                IPlayer local = other.Players.FindPlayerByID(LocalGamerOf(session, profile.Index).Id);
                Hashtable update = new Hashtable();
                update[1] = new LeaderboardRecord[] { Record("Dave", 70, DateTime.UtcNow) };
                Hashtable needed = new Hashtable();
                needed[1] = new string[] { "Dave" };

                // Posted as the messaging service posts a message between players on one machine,
                // here addressed to the host's player.
                other.Events.PostEvent(LeaderboardEvent.Leaderboard_Synchronization_DataUpdate, this, new NetworkMessageEventArgs(host, local, SyncArgs("DataReady", update)));
                other.Events.PostEvent(LeaderboardEvent.Leaderboard_Synchronization_DataNeeded, this, new NetworkMessageEventArgs(host, local, SyncArgs("DataNeeded", needed)));
                // Three frames for the posted events to be handled.
                _game.RunFrames(3);
                // Board 1 stays empty: neither Dave's update nor the request for his record was
                // taken in by this machine's player.
                Assert.Empty(Read(other, profile.Index, 1));
            }
        }

        [Fact]
        public void ALobbyExitAskedWhileTheRulesArriveLeavesTheGameRunning()
        {
            IEventService events = _game.Service<IEventService>();
            // A bare object serves as the subscriber key, so that all of its subscriptions can be
            // removed in finally.
            object lobbyScreen = new object();
            using (SynchronizationTests.OtherMachine other = new SynchronizationTests.OtherMachine(_game))
            {
                NetworkSession session = other.Join("LbHost");
                LocalNetworkGamer local = session.LocalGamers[0];
                try
                {
                    // The player backs out of the lobby just as the host's rules come in.
                    events.Subscribe(NetworkEvent.NetworkDataRulesEvent, lobbyScreen, delegate
                    {
                        // The handler posts RequestLobbyExit while the rules event is being
                        // handled.
                        events.PostEvent(MatchMakingEvent.RequestLobbyExit, lobbyScreen, null);
                    });
                    _game.RunFrames(1);
                    other.Send(session.Host, local, NetworkEvent.NetworkDataRulesEvent, new NetworkDataRulesArgs(null));
                    // The session is expected to end within a limit of 30. Five more frames then
                    // run, after which the player container must be empty.
                    Assert.True(_game.RunUntil(() => !other.MatchMaking.IsSessionActive, 30));
                    _game.RunFrames(5);
                    Assert.Equal(0, other.Players.Count);
                }
                finally
                {
                    events.UnsubscribeAll(lobbyScreen);
                }
            }
        }

        [Fact]
        public void APlayerJoiningTheLobbyWithAComputerPlayerAtTheTableStillOffersItsBoards()
        {
            using (FreshProfile profile = new FreshProfile(_game, PlayerIndex.Two, "Lb"))
            using (SynchronizationTests.OtherMachine other = new SynchronizationTests.OtherMachine(_game))
            {
                profile.WaitUntilLoaded();
                NetworkSession session = other.Join("LbHost");
                // The computer player is added straight to the player container rather than
                // through the session.
                other.Players.Add(new PlayerContainerTests.PlainPlayer(other.Players.CreatePlayerID(), "Computer"));

                other.Send(session.Host, LocalGamerOf(session, profile.Index), NetworkEvent.NetworkDataRulesEvent, new NetworkDataRulesArgs(null));
                // An Initiate still reaches the host once the rules arrive.
                Assert.NotNull(other.Received<EventComponentArgs>(session.Host, LeaderboardEvent.Leaderboard_Synchronization_Initiate));
            }
        }
    }
}
