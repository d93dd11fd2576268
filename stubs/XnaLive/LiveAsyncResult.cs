// Stand-in for XNA's Xbox LIVE parts (GamerServices, Net, Storage), which MonoGame lacks; not rebuilt.
// This file holds the asynchronous operation behind every Begin*/End* pair of the stand-in.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// One Begin* call. Its work runs after Begin* has returned: on the next
    /// GamerServicesComponent.Update (on the game thread), or earlier when End* or a wait on
    /// AsyncWaitHandle asks for the result, so waiting never blocks for ever. The work runs, then
    /// IsCompleted turns true, then the callback gets this result with AsyncState handed back.
    /// </summary>
    internal sealed class LiveAsyncResult : IAsyncResult
    {
        private static readonly List<LiveAsyncResult> _pending = new List<LiveAsyncResult>();

        private Func<object> _work;
        private AsyncCallback _callback;
        private object _asyncState;
        private CompletingWaitHandle _waitHandle;
        private int _started;
        private volatile bool _isCompleted;
        private object _result;
        private Exception _error;

        private LiveAsyncResult(Func<object> work, AsyncCallback callback, object asyncState)
        {
            _work = work;
            _callback = callback;
            _asyncState = asyncState;
            _waitHandle = new CompletingWaitHandle(this);
        }

        public object AsyncState
        {
            get { return _asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        internal static IAsyncResult Begin(Func<object> work, AsyncCallback callback, object asyncState)
        {
            LiveAsyncResult result = new LiveAsyncResult(work, callback, asyncState);
            lock (_pending)
            {
                _pending.Add(result);
            }
            return result;
        }

        /// <summary>
        /// Completes the operations begun before this call; those begun by their callbacks wait for
        /// the next call.
        /// </summary>
        internal static void CompletePending()
        {
            int count;
            lock (_pending)
            {
                count = _pending.Count;
            }
            for (int i = 0; i < count; i++)
            {
                LiveAsyncResult next;
                lock (_pending)
                {
                    if (_pending.Count == 0)
                    {
                        return;
                    }
                    next = _pending[0];
                }
                next.Complete();
            }
        }

        internal static T End<T>(IAsyncResult asyncResult)
        {
            LiveAsyncResult result = asyncResult as LiveAsyncResult;
            if (result == null)
            {
                throw new ArgumentException("The result does not come from a Begin call of this API.", "asyncResult");
            }
            result._waitHandle.WaitOne();
            if (result._error != null)
            {
                throw result._error;
            }
            return (T)result._result;
        }

        private void Complete()
        {
            if (Interlocked.Exchange(ref _started, 1) != 0)
            {
                return;
            }
            lock (_pending)
            {
                _pending.Remove(this);
            }
            try
            {
                _result = _work();
            }
            catch (Exception e)
            {
                _error = e;
            }
            _isCompleted = true;
            _waitHandle.Set();
            if (_callback != null)
            {
                _callback(this);
            }
        }

        /// <summary>
        /// A wait on the operation completes it first when it is still pending.
        /// </summary>
        private sealed class CompletingWaitHandle : EventWaitHandle
        {
            private LiveAsyncResult _owner;

            public CompletingWaitHandle(LiveAsyncResult owner)
                : base(false, EventResetMode.ManualReset)
            {
                _owner = owner;
            }

            public override bool WaitOne()
            {
                _owner.Complete();
                return base.WaitOne();
            }

            public override bool WaitOne(int millisecondsTimeout)
            {
                _owner.Complete();
                return base.WaitOne(millisecondsTimeout);
            }

            public override bool WaitOne(TimeSpan timeout)
            {
                _owner.Complete();
                return base.WaitOne(timeout);
            }
        }
    }
}
