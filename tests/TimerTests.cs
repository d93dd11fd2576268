/*
 * Exercises the timer service by running frames of the shared game: a one-shot timer that posts an
 * event once when due, and recurrent callback timers that keep firing until cleared.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class TimerTests
    {
        private readonly GameFixture _game;

        public TimerTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void OneShotTimerPostsItsEventWithTimerArgsOnceWhenDue()
        {
            ITimerService timers = _game.Service<ITimerService>();
            IEventService events = _game.Service<IEventService>();
            List<object> senders = new List<object>();
            List<TimerEventArgs> args = new List<TimerEventArgs>();
            // The timer posts ErrorInvalidEventID, so this handler records the sender and args of
            // each posting.
            events.Subscribe(BaseEventIDs.ErrorInvalidEventID, this, (e, s, a) => { senders.Add(s); args.Add(a as TimerEventArgs); });
            object context = new object();
            DateTime setAt = DateTime.Now;

            uint id = timers.SetTimer(TimeSpan.FromMilliseconds(100), false, BaseEventIDs.ErrorInvalidEventID, context);
            Assert.True(_game.RunUntil(() => args.Count > 0));
            Assert.True(DateTime.Now - setAt >= TimeSpan.FromMilliseconds(100));
            // Ten more frames let a second posting show up in the single-sender check below.
            _game.RunFrames(10);

            Assert.Equal(new object[] { timers }, senders);
            Assert.Equal(id, args[0].TimerID);
            Assert.Same(context, args[0].Context);
            Assert.Null(timers.GetTimerInfo(id));
            events.UnsubscribeAll(this);
            _game.Game.RunOneFrame();
        }

        [Fact]
        public void RecurrentTimersCallBackUntilCleared()
        {
            ITimerService timers = _game.Service<ITimerService>();
            List<uint> calls = new List<uint>();
            TimerDelegate callback = (id, context) => calls.Add(id);
            uint slow = timers.SetTimer(TimeSpan.FromMilliseconds(30), true, callback, null);
            // A zero interval is due again at once; by the time the 30 ms timer has fired three
            // times, this one is expected to have fired at least as often.
            uint everyFrame = timers.SetTimer(TimeSpan.Zero, true, callback, null);

            Assert.True(_game.RunUntil(() => calls.FindAll(id => id == slow).Count >= 3));
            Assert.True(calls.FindAll(id => id == everyFrame).Count >= 3);

            timers.ClearTimer(slow);
            timers.ClearTimer(everyFrame);
            // Calls are emptied after both timers are cleared, so any call in the next five frames
            // would mean a cleared timer still fired.
            calls.Clear();
            _game.RunFrames(5);
            Assert.Empty(calls);
            Assert.Null(timers.GetTimerInfo(slow));
        }
    }
}
