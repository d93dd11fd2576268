using System;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Delegate that will actually do any asynk work
    /// </summary>
    /// <param name="context">Delegate context</param>
    /// <returns>If something need to be returned from asynk method</returns>
    public delegate Object AsyncTaskWorker(Object context);

    /// <summary>
    /// Parallel execution library
    /// </summary>
    public interface IAsyncTaskService
    {
        /// <summary>
        /// Add new asynk task to the execution library
        /// </summary>
        /// <param name="callback">Main asynk task callback, paralleeled in another thread</param>
        /// <param name="context">Caller context</param>
        /// <param name="readyEvent">Callback if work is done</param>
        /// <param name="eventContext">Callback context</param>
        void AddTask(AsyncTaskWorker callback, Object context, Fensavex.Framework.Event.EventID readyEvent, Object eventContext);
    }
}
