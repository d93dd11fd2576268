/*
 * Runs work on thread-pool threads and reports completion through the event service. AddTask packs
 * the worker, its argument, the ready event and a caller context into an AsyncTaskContext and
 * queues TaskHandler. TaskHandler calls the worker, then posts the ready event with
 * AsyncTaskEventArgs holding the caller context and the worker's result. Initialize must run
 * before any task finishes, because TaskHandler uses the event service fetched there.
 */
using System;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;
using System.Threading;



namespace Fensavex.Framework.Core
{
  #region AsyncTaskComponent arguments
  public class AsyncTaskEventArgs : EventComponentArgs
  {
    public AsyncTaskEventArgs(object eventContext, object result)
    {
      _eventContext = eventContext;
      _result = result;
    }

    public object EventContext
    {
      get { return _eventContext; }
    }

    public object Result 
    {
      get { return _result; }
    }

    private object _eventContext;
    private object _result;
  }
  #endregion

  #region Component that encapsulates the asynchronous task handling
  public class AsyncTaskComponent : GameComponent, IAsyncTaskService
  {
    #region Constructors
    public AsyncTaskComponent(Game game)
      : base(game)
    {
    }
    #endregion

    #region Public members
    public override void Initialize()
    {
      _eventService = GameServices<IEventService>.GetService();

      base.Initialize();
    }

    public override void Update(GameTime gameTime)
    {
      // nothing to do here

      base.Update(gameTime);
    }

    public void AddTask(AsyncTaskWorker callback, object context, EventID readyEvent, object eventContext)
    {
      // Returns at once; the worker runs later on a thread-pool thread, so several tasks may
      // finish in any order.
      ThreadPool.QueueUserWorkItem(TaskHandler, new AsyncTaskContext(callback, context, readyEvent, eventContext));
    }
    #endregion

    #region Private members
    #region Async task entry context
    private class AsyncTaskContext
    {
      public AsyncTaskContext(AsyncTaskWorker callback, object context, EventID readyEvent, object eventContext)
      {
        _callback = callback;
        _context = context;
        _readyEvent = readyEvent;
        _eventContext = eventContext;
      }

      public AsyncTaskWorker Callback
      {
        get { return _callback; }
      }

      public object Context
      {
        get { return _context; }
      }

      public EventID ReadyEvent
      {
        get { return _readyEvent; }
      }

      public object EventContext
      {
        get { return _eventContext; }
      }

      private Object _context;
      private AsyncTaskWorker _callback;
      private EventID _readyEvent;
      private object _eventContext;
    }
    #endregion

    private void TaskHandler(object context)
    {
      AsyncTaskContext taskContext = (AsyncTaskContext)context;
      object result = null;

      // A null callback is allowed; the ready event is still posted, with a null result, as it is
      // when the callback throws.
      if (taskContext.Callback != null)
      {
        try
        {
          // An exception from the worker is swallowed and reported as a null result, so listeners
          // cannot tell a failure from a worker that returned null.
          result = taskContext.Callback(taskContext.Context);
        }
        catch (Exception)
        {
          result = null;
        }
      }

      // With no ready event the result is discarded and nothing is posted.
      if (taskContext.ReadyEvent != null)
      {
        // The event service itself is passed as the sender.
        _eventService.PostEvent(taskContext.ReadyEvent, _eventService, new AsyncTaskEventArgs(taskContext.EventContext, result));
      }
    }

    private IEventService _eventService;
    #endregion
  }
  #endregion
}
