/*
 * Tests the async task service. AddTask takes a worker delegate, the context passed to it, the
 * event to post when it is done, and a context that comes back in the posted AsyncTaskEventArgs.
 * The constructor subscribes to a ready event used only by this class, and its handler records
 * each posted args and the thread it ran on; Dispose removes the subscription. The tests pump game
 * frames with RunUntil until the post arrives, then check its context and Result.
 */
using System.Collections.Generic;
using System.Threading;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class AsyncTaskTests : System.IDisposable
    {
        // Numbered ids start at one; this test's own ready event takes one no class uses.
        private static readonly EventID TaskReady = new EventID(int.MaxValue, "AsyncTaskTests.TaskReady");

        private readonly GameFixture _game;
        private readonly List<AsyncTaskEventArgs> _ready = new List<AsyncTaskEventArgs>();
        /// <summary>
        /// Written by the handler, which runs inside a game frame pumped by the test thread.
        /// </summary>
        private int _readyThread;

        public AsyncTaskTests(GameFixture game)
        {
            _game = game;
            _game.Service<IEventService>().Subscribe(TaskReady, this, delegate(EventID id, object sender, EventComponentArgs args)
                { _readyThread = Thread.CurrentThread.ManagedThreadId; _ready.Add((AsyncTaskEventArgs)args); });
            _game.RunFrames(1);
        }

        public void Dispose()
        {
            _game.Service<IEventService>().UnsubscribeAll(this);
            _game.RunFrames(1);
        }

        [Fact]
        public void AWorkerRunsOffTheGameThreadAndItsResultIsPosted()
        {
            int workerThread = 0;
            _game.Service<IAsyncTaskService>().AddTask(
                delegate(object context) { workerThread = Thread.CurrentThread.ManagedThreadId; return (int)context * 2; },
                21, TaskReady, "deal");

            Assert.True(_game.RunUntil(() => _ready.Count == 1));
            Assert.Equal("deal", _ready[0].EventContext);
            Assert.Equal(42, _ready[0].Result);
            // The handler ran on the thread pumping frames, and the worker ran on a different one.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, _readyThread);
            Assert.NotEqual(_readyThread, workerThread);
        }

        [Fact]
        public void ATaskWithoutWorkerStillReportsAndOneWithoutReadyEventDoesNot()
        {
            IAsyncTaskService tasks = _game.Service<IAsyncTaskService>();
            ManualResetEventSlim ran = new ManualResetEventSlim();
            // This task has no ready event: its worker runs, as ran shows, but nothing is posted
            // for it.
            tasks.AddTask(delegate(object context) { ran.Set(); return "unreported"; }, null, null, "quiet");
            tasks.AddTask(null, null, TaskReady, "empty");

            Assert.True(ran.Wait(10000));
            Assert.True(_game.RunUntil(() => _ready.Count == 1));
            // Two extra frames give a late post from the first task a chance to show up before the
            // single-event check.
            _game.RunFrames(2);
            Assert.Single(_ready);
            Assert.Equal("empty", _ready[0].EventContext);
            Assert.Null(_ready[0].Result);
        }

        [Fact]
        public void AWorkerThatThrowsStillReportsWithoutAResult()
        {
            _game.Service<IAsyncTaskService>().AddTask(
                delegate(object context) { throw new System.IO.FileNotFoundException("scene"); }, null, TaskReady, "broken");

            Assert.True(_game.RunUntil(() => _ready.Count == 1));
            Assert.Equal("broken", _ready[0].EventContext);
            Assert.Null(_ready[0].Result);
        }
    }
}
