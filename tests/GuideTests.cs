/*
 * Tests the guide service's dialog queue and its trial polling on the running game. Dialogs are
 * started with Begin calls and queued. The test callbacks call the matching End method and record
 * each dialog's state object and the game time at which it answered, so order and spacing can be
 * checked. Trial mode is switched through Guide.SimulateTrialMode, and each change must reach
 * subscribers as one TrialStateChanged event.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class GuideTests
    {
        private readonly GameFixture _game;

        public GuideTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void DialogsAreShownOneAtATimeAndHandTheirResultsBack()
        {
            IGuideService guide = _game.Service<IGuideService>();
            IGameTimeService gameTime = _game.Service<IGameTimeService>();
            List<string> answered = new List<string>();
            List<TimeSpan> answeredAt = new List<TimeSpan>();
            Action<IAsyncResult> record = delegate(IAsyncResult result)
            {
                answered.Add((string)result.AsyncState);
                answeredAt.Add(gameTime.GetCurrentGameTime().TotalGameTime);
            };
            // Non-null starting values, so the asserts below prove the callbacks really set the
            // message box and keyboard results to null.
            int? button = 0;
            string text = "unset";
            StorageDevice device = null;

            guide.BeginShowMessageBox(PlayerIndex.One, "Title", "Text", new string[] { "OK" }, 0, MessageBoxIcon.None,
                delegate(IAsyncResult result) { button = guide.EndShowMessageBox(result); record(result); }, "message");
            // The friends screen has no callback, yet it takes its own turn in the queue between
            // the message box and the keyboard.
            guide.ShowFriends(PlayerIndex.One);
            guide.BeginShowKeyboardInput(PlayerIndex.One, "Title", "Name", "Player",
                delegate(IAsyncResult result) { text = guide.EndShowKeyboardInput(result); record(result); }, "keyboard");
            guide.BeginShowStorageDeviceSelector(
                delegate(IAsyncResult result) { device = guide.EndShowStorageDeviceSelector(result); record(result); }, "storage");

            // Only three answers are expected, because the friends screen gives none.
            Assert.True(_game.RunUntil(() => answered.Count == 3, 20));

            Assert.Equal(new string[] { "message", "keyboard", "storage" }, answered);
            // A dialog starts on the Update in which the one before has answered and answers on
            // the next; the friends screen (nothing to answer) takes an Update of its own.
            TimeSpan step = _game.Game.TargetElapsedTime;
            Assert.Equal(step + step, answeredAt[1] - answeredAt[0]);
            Assert.Equal(step, answeredAt[2] - answeredAt[1]);
            // The simulated dialogs give no button and no text, but they do give a connected
            // storage device.
            Assert.Null(button);
            Assert.Null(text);
            Assert.NotNull(device);
            Assert.True(device.IsConnected);
        }

        [Fact]
        public void ADialogThatFailsToOpenIsDroppedAndTheNextOneStillRuns()
        {
            IGuideService guide = _game.Service<IGuideService>();
            List<string> answered = new List<string>();
            AsyncCallback callback = delegate(IAsyncResult result) { answered.Add((string)result.AsyncState); };

            // With null buttons the message box fails to open, and its callback never runs.
            guide.BeginShowMessageBox(PlayerIndex.One, "Title", "Text", null, 0, MessageBoxIcon.Error, callback, "no buttons");
            guide.BeginShowKeyboardInput(PlayerIndex.One, "Title", "Name", "", callback, "keyboard");

            Assert.True(_game.RunUntil(() => answered.Count > 0, 10));
            // Three more frames show that no late answer arrives for the dropped message box.
            _game.RunFrames(3);
            Assert.Equal(new string[] { "keyboard" }, answered);
        }

        [Fact]
        public void TrialStateIsPolledAndItsChangesPosted()
        {
            IGuideService guide = _game.Service<IGuideService>();
            IEventService events = _game.Service<IEventService>();
            List<GuideStateChangedEventArgs> changes = new List<GuideStateChangedEventArgs>();
            events.Subscribe(GuideEvent.TrialStateChanged, this,
                delegate(EventID id, object sender, EventComponentArgs args) { changes.Add((GuideStateChangedEventArgs)args); });
            try
            {
                // Trial mode is on from the start and no change is posted, so an event comes only
                // when the polled state differs from the last one.
                _game.RunFrames(2);
                Assert.True(guide.IsTrial());
                Assert.Empty(changes);

                Guide.SimulateTrialMode = false;
                Assert.True(_game.RunUntil(() => changes.Count == 1, 5));
                Assert.False(guide.IsTrial());
                Assert.True(changes[0].PrevState);
                Assert.False(changes[0].CurrentState);
            }
            finally
            {
                // Reset in finally because the flag is static and other tests expect trial mode;
                // switching back is itself a change, posted as the second event.
                Guide.SimulateTrialMode = true;
            }
            Assert.True(_game.RunUntil(() => changes.Count == 2, 5));
            // Unsubscribed only after the second change has been seen, so both events are
            // recorded.
            events.UnsubscribeAll(this);
            Assert.True(guide.IsTrial());
            Assert.False(changes[1].PrevState);
            Assert.True(changes[1].CurrentState);
        }
    }
}
