/*
 * Exercises the settings service for player two against a real file on the storage device. The
 * constructor derives that file's path from the configured container and profile names. It then
 * subscribes to the load and save result events, and Record keeps only player two's results in
 * _results, in arrival order. SignIn simulates a sign-in under the test's own gamertag and pumps
 * frames until the service reports the settings ready. Each test drives saves, sign-outs, sign-ins
 * or raw storage requests by running frames on the shared fixture, then checks the recorded
 * results, the read-back values or the file. Dispose signs player two out, removes this instance's
 * subscriptions and deletes the file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Settings of a profile signed in as player two under a gamertag of its own, so its settings
    /// file on the storage device is the test's; the file is deleted afterwards.
    /// </summary>
    [Collection("Game")]
    public class UserSettingsTests : IDisposable
    {
        private readonly GameFixture _game;
        /// <summary>
        /// The first eight hex digits of a GUID in "N" form (no hyphens) give a name such as
        /// "Settings3f2a9c1b". Each test instance gets its own gamertag and so its own settings
        /// file.
        /// </summary>
        private readonly string _gamertag = "Settings" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string _file;
        /// <summary>
        /// Entries read like "load True" or "save False". Tests compare the whole list, so both an
        /// extra entry and a wrong order fail them.
        /// </summary>
        private readonly List<string> _results = new List<string>();

        public UserSettingsTests(GameFixture game)
        {
            _game = game;
            // The file the container and profile names of config give for this gamertag, on the
            // one device the storage selector answers with.
            IConfigurationService config = _game.Service<IConfigurationService>();
            // The Begin result goes straight into the End call with no callback, so the device is
            // obtained before the constructor goes on.
            StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
            using (StorageContainer container = device.OpenContainer(config.GetString("ContainerName")))
            {
                // The configured profile name is used as a format string with the gamertag as its
                // argument. The path is read while the container is still open.
                _file = Path.Combine(container.Path, string.Format(config.GetString("ProfileName"), _gamertag));
            }

            IEventService events = _game.Service<IEventService>();
            // Both subscriptions use this instance as owner, which is what lets Dispose drop them
            // with a single UnsubscribeAll(this).
            events.Subscribe(UserSettingsEvents.UserSettingsLoadResult, this, delegate(EventID id, object sender, EventComponentArgs args)
                { Record("load", (UserSettingsEventArgs)args); });
            events.Subscribe(UserSettingsEvents.UserSettingsSaveResult, this, delegate(EventID id, object sender, EventComponentArgs args)
                { Record("save", (UserSettingsEventArgs)args); });
            _game.RunFrames(1);
        }

        private void Record(string what, UserSettingsEventArgs args)
        {
            // Player one's settings raise the same events, and its results would shift counts such
            // as _results.Count == 2 if they were recorded.
            if (args.PlayerIndex == PlayerIndex.Two)
            {
                _results.Add(what + " " + args.Result);
            }
        }

        public void Dispose()
        {
            // Sign-out happens while still subscribed, and frames run before the file is deleted.
            // File.Delete does not throw when the file was never written.
            GamerServicesComponent.SimulateSignOut(PlayerIndex.Two);
            _game.Service<IEventService>().UnsubscribeAll(this);
            _game.RunFrames(2);
            File.Delete(_file);
        }

        private void SignIn()
        {
            IUserSettingsService settings = _game.Service<IUserSettingsService>();
            GamerServicesComponent.SimulateSignIn(PlayerIndex.Two, _gamertag);
            _game.RunFrames(1);
            // The test fails here if the settings never become ready within RunUntil's limit.
            Assert.True(_game.RunUntil(() => settings.AreSettingsReady(PlayerIndex.Two)));
            _game.RunFrames(1);
        }

        [Fact]
        public void SavedSettingsAreReadBackWhenTheProfileSignsInAgain()
        {
            IUserSettingsService settings = _game.Service<IUserSettingsService>();
            // Player one's settings must finish loading first, so that they are not still in
            // flight once player two's events start.
            Assert.True(_game.RunUntil(() => settings.AreSettingsReady(PlayerIndex.One)));

            SignIn();
            int chips = 0;
            // A profile with no file yet has no "Chips" key.
            Assert.False(settings.Get(PlayerIndex.Two, "Chips", ref chips));
            settings.Set(PlayerIndex.Two, "Chips", 1500);
            _game.Service<IUserSettingsPersistService>().Save(PlayerIndex.Two);
            // The two results are the "load True" from SignIn and the "save True" from the save.
            Assert.True(_game.RunUntil(() => _results.Count == 2));
            Assert.True(File.Exists(_file));

            // Signing out empties the table; signing in again reads it from the device.
            GamerServicesComponent.SimulateSignOut(PlayerIndex.Two);
            _game.RunFrames(1);
            Assert.False(settings.AreSettingsReady(PlayerIndex.Two));
            Assert.False(settings.Get(PlayerIndex.Two, "Chips", ref chips));
            SignIn();
            Assert.True(settings.Get(PlayerIndex.Two, "Chips", ref chips));
            Assert.Equal(1500, chips);
            Assert.Equal(new string[] { "load True", "save True", "load True" }, _results);
        }

        public static class SlowDevice
        {
            /// <summary>
            /// Holds the player's storage device busy, as a slow device does, until the gate opens.
            /// </summary>
            public static void Hold(GameFixture game, PlayerIndex index, ManualResetEventSlim gate)
            {
                // The callback, not the read, does the blocking: gate.Wait returns only once the
                // test calls Set.
                game.Service<IStorageService>().ReadDataAsync(new DataOperationContext(index, null, null,
                    delegate { gate.Wait(); }, game.Service<IConfigurationService>().GetString("ContainerName"), "busy.bin"));
            }
        }

        [Fact]
        public void ASaveAskedWhileTheLastOneIsStillWritingIsWrittenAfterIt()
        {
            IUserSettingsService settings = _game.Service<IUserSettingsService>();
            IUserSettingsPersistService persist = _game.Service<IUserSettingsPersistService>();
            SignIn();
            ManualResetEventSlim gate = new ManualResetEventSlim();
            SlowDevice.Hold(_game, PlayerIndex.Two, gate);
            settings.Set(PlayerIndex.Two, "Chips", 1);
            // The first save is asked while the device is held. After one frame the value changes
            // to 2 and a second save is asked before the gate opens.
            persist.Save(PlayerIndex.Two);
            _game.RunFrames(1);
            settings.Set(PlayerIndex.Two, "Chips", 2);
            persist.Save(PlayerIndex.Two);
            gate.Set();
            // Three results are expected: the load from SignIn and one per save. Reading back 2
            // after signing in again shows the second save landed last.
            Assert.True(_game.RunUntil(() => _results.Count == 3, 60));

            GamerServicesComponent.SimulateSignOut(PlayerIndex.Two);
            SignIn();
            int chips = 0;
            Assert.True(settings.Get(PlayerIndex.Two, "Chips", ref chips));
            Assert.Equal(2, chips);
        }

        [Fact]
        public void AWriteThatFailsIsReportedOnceAndTheNextRequestStillRuns()
        {
            IStorageService storage = _game.Service<IStorageService>();
            string container = _game.Service<IConfigurationService>().GetString("ContainerName");
            // Records each write's success in the order its callback runs.
            ConcurrentQueue<bool> written = new ConcurrentQueue<bool>();
            // A folder in the file's place: the write to it fails while the device stays connected.
            Directory.CreateDirectory(_file);
            // The first write targets the path now taken by a folder; the second goes to a
            // separate ".next" file beside it.
            foreach (string name in new string[] { Path.GetFileName(_file), Path.GetFileName(_file) + ".next" })
            {
                storage.WriteDataAsync(new DataOperationContext(PlayerIndex.Two, null, new byte[1],
                    delegate(DataOperationContext data, bool success) { written.Enqueue(success); }, container, name));
            }
            // The result is not asserted; a short list fails the array comparison below.
            _game.RunUntil(() => written.Count >= 2, 60);
            // Extra frames give a repeated report of the failed write time to appear as a third
            // entry.
            _game.RunFrames(5);
            // Cleanup runs before the assert, so the folder is gone even when the test fails.
            Directory.Delete(_file);
            File.Delete(_file + ".next");
            Assert.Equal(new bool[] { false, true }, written.ToArray());
        }

        [Fact]
        public void AnEmptySettingsFileLoadsAsNoSettingsAndACutOneAsAFailedLoad()
        {
            // A zero-length file counts as a successful load with no settings ("load True").
            File.WriteAllBytes(_file, new byte[0]);
            SignIn();

            int chips = 0;
            Assert.False(_game.Service<IUserSettingsService>().Get(PlayerIndex.Two, "Chips", ref chips));
            Assert.Equal(new string[] { "load True" }, _results);

            // A file cut short cannot be read back: it loads as a failed read with no settings, once.
            GamerServicesComponent.SimulateSignOut(PlayerIndex.Two);
            _game.RunFrames(2);
            // Three bytes make a file that cannot be read back; the load after it is expected to
            // report False, exactly once.
            File.WriteAllBytes(_file, new byte[] { 0, 1, 2 });
            SignIn();
            _game.RunFrames(5);
            Assert.False(_game.Service<IUserSettingsService>().Get(PlayerIndex.Two, "Chips", ref chips));
            Assert.Equal(new string[] { "load True", "load False" }, _results);
        }
    }
}
