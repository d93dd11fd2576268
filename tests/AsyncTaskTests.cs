using System.Collections.Generic;
using System.Threading;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class AsyncTaskTests
    {
        // Numbered ids start at one; this test's own ready event takes one no class uses.
        private static readonly EventID TaskReady = new EventID(int.MaxValue, "AsyncTaskTests.TaskReady");

        private readonly GameFixture _game;

        public AsyncTaskTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void AWorkerRunsOffTheGameThreadAndItsResultIsPosted()
        {
            IAsyncTaskService tasks = _game.Service<IAsyncTaskService>();
            IEventService events = _game.Service<IEventService>();
            List<AsyncTaskEventArgs> ready = new List<AsyncTaskEventArgs>();
            int readyThread = 0;
            events.Subscribe(TaskReady, this, delegate(EventID id, object sender, EventComponentArgs args)
                { readyThread = Thread.CurrentThread.ManagedThreadId; ready.Add((AsyncTaskEventArgs)args); });
            _game.RunFrames(1);

            int workerThread = 0;
            tasks.AddTask(delegate(object context) { workerThread = Thread.CurrentThread.ManagedThreadId; return (int)context * 2; },
                21, TaskReady, "deal");
            // No ready event for a fire-and-forget task; a task without a worker still reports.
            tasks.AddTask(delegate(object context) { return "ignored"; }, null, null, null);
            tasks.AddTask(null, null, TaskReady, "empty");

            Assert.True(_game.RunUntil(() => ready.Count == 2));
            _game.RunFrames(2);
            events.UnsubscribeAll(this);

            AsyncTaskEventArgs deal = ready.Find(a => (string)a.EventContext == "deal");
            Assert.Equal(42, deal.Result);
            Assert.Null(ready.Find(a => (string)a.EventContext == "empty").Result);
            Assert.Equal(2, ready.Count);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, readyThread);
            Assert.NotEqual(readyThread, workerThread);
        }
    }
}
