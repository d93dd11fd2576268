/*
 * Runs timers from the game's Update loop, measured against the system clock (DateTime.Now) rather
 * than GameTime. SetTimer only queues a new TimerEntry and ClearTimer only queues an ID. The next
 * Update first adds the queued entries, then removes the cleared IDs, then fires each entry whose
 * end time has passed, either by posting its event through the event service or by calling its
 * delegate. Recurrent entries are rearmed from that moment and expired one-shot entries are
 * dropped. Initialize must run before an event timer fires, since the event service is only
 * fetched there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Core
{
    public class TimerConstant
    {
        // value for an invalid timer id
        public static readonly uint InvalidTimerID = 0;
    }

    /// <summary>
    /// One scheduled timeout. Each constructor sets either the event ID or the callback and leaves
    /// the other null. The end time is start plus interval, so a start of 12:00:00 with a 5 second
    /// interval ends at 12:00:05.
    /// </summary>
    public class TimerEntry
    {
        uint _timerID;
        EventID _eventID;           // timeout event id
        TimerDelegate _callback;    // timeout callback
        DateTime _startTime;
        DateTime _endTime;
        TimeSpan _interval;
        bool _recurrent;
        object _context;

        public TimerEntry(uint timerID, DateTime startTime, TimeSpan interval,
            bool recurrent, EventID eventID, object context)
        {
            _timerID = timerID;
            _startTime = startTime;
            _endTime = startTime + interval;
            _interval = interval;
            _recurrent = recurrent;
            _eventID = eventID;
            _context = context;

            _callback = null;
        }

        public TimerEntry(uint timerID, DateTime startTime, TimeSpan interval,
            bool recurrent, TimerDelegate timerCallback, object context)
        {
            _timerID = timerID;
            _startTime = startTime;
            _endTime = startTime + interval;
            _interval = interval;
            _recurrent = recurrent;
            _eventID = null;
            _context = context;
            _callback = timerCallback;
        }


        public uint TimerID
        {
            get
            {
                return _timerID;
            }
        }

        public bool Recurrent
        {
            get
            {
                return _recurrent;
            }
        }

        public EventID EventID
        {
            get
            {
                return _eventID;
            }
        }

        public TimerDelegate Callback
        {
            get
            {
                return _callback;
            }
        }

        public object Context
        {
            get
            {
                return _context;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            // Moving the start recomputes the end from the stored interval; Update uses this to
            // rearm recurrent timers.
            set
            {
                _startTime = value;
                _endTime = _startTime + _interval;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }
        }
    }

    public class TimerEventArgs : EventComponentArgs
    {
        uint _timerID;
        object _context;

        public TimerEventArgs(uint timerID, object context)
        {
            _timerID = timerID;
            _context = context;
        }

        public object Context
        {
            get
            {
                return _context;
            }
        }

        public uint TimerID
        {
            get
            {
                return _timerID;
            }
        }
    }

    /// <summary>
    /// Class to manage timers.
    /// </summary>
    public class TimerComponent : GameComponent, ITimerService
    {
        /// <summary>
        /// Active timers. Only Update changes this list, while SetTimer and ClearTimer fill the two
        /// pending lists below.
        /// </summary>
        List<TimerEntry> _timerEntries;
        List<TimerEntry> _timersToSet;
        List<uint> _timersToRemove;
        uint _currentTimerID;


        IEventService _eventService;


        public TimerComponent(Game game)
            : base(game)
        {
            _timerEntries = new List<TimerEntry>(8);
            _timersToSet = new List<TimerEntry>(8);
            _timersToRemove = new List<uint>(8);
            // The counter is incremented before each use, so the first ID issued is 2.
            _currentTimerID = TimerConstant.InvalidTimerID + 1;
        }

        public override void Initialize()
        {
            _eventService = (IEventService)GameServiceHelper.GetService(typeof(IEventService));

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            DateTime now = DateTime.Now;

            // first set all timers in the fresh set. make sure we don't modify timerEntries while doing it.
            if (_timersToSet.Count > 0)
            {
                _timerEntries.AddRange(_timersToSet);
                _timersToSet.Clear();
            }

            // then remove all deleted timers from the timerEntries.
            if (_timersToRemove.Count > 0)
            {
                // This runs after the pending adds, so a timer that is set and cleared before the
                // same Update is added and removed again without ever firing. Every entry with a
                // matching ID is removed; an unknown ID removes nothing.
                for (int i = 0; i < _timersToRemove.Count; i++)
                {
                    RemoveByIDCondition condition = new RemoveByIDCondition(_timersToRemove[i]);
                    _timerEntries.RemoveAll(condition.RemoveByIDPredicate);
                }

                _timersToRemove.Clear();
            }

            // post expired timers and refresh recurrent ones.
            foreach (TimerEntry entry in _timerEntries)
            {
                // Each entry fires at most once per Update, however many intervals have passed. A
                // recurrent timer is rearmed from now, not from its end time, so lateness adds up:
                // a 100 ms timer noticed at 116 ms next ends at 216 ms.
                if (entry.EndTime <= now)
                {
                    // timeout

                    // post the timeout event.
                    if (null != entry.EventID)
                    {
                        _eventService.PostEvent(entry.EventID, this, new TimerEventArgs(entry.TimerID, entry.Context));
                    }
                    else if(null != entry.Callback)
                    {
                        // The callback runs while _timerEntries is being enumerated. Calling
                        // SetTimer or ClearTimer from it works only because those touch the
                        // pending lists, not this one.
                        entry.Callback(entry.TimerID, entry.Context);
                    }

                    // restart if recurrent
                    if (entry.Recurrent)
                    {
                        // Rearmed; the sweep below keeps recurrent timers.
                        entry.StartTime = now;
                    }
                }
            }

            // remove all the done non recurrent timers.
            ExpiredTimerCondition expiredCondition = new ExpiredTimerCondition(now);
            // This uses the same instant as the firing pass, so the one-shot entries that just
            // expired are the ones dropped, while recurrent ones stay.
            _timerEntries.RemoveAll(expiredCondition.ExpiredPredicate);

            base.Update(gameTime);
        }


        #region ITimerService
        /// <summary>
        /// The entry waits in the pending list until the next Update, so it cannot fire in the
        /// frame it was set, though GetTimerInfo already finds it.
        /// </summary>
        public uint SetTimer(DateTime startTime, TimeSpan interval, bool recurrent, EventID eventID, object context)
        {
            TimerEntry entry = null;

            _currentTimerID++;
            entry = new TimerEntry(_currentTimerID, startTime, interval, recurrent, eventID, context);
            _timersToSet.Add(entry);
            
            return entry.TimerID;
        }

        public uint SetTimer(TimeSpan interval, bool recurrent, EventID eventID, object context)
        {
            return SetTimer(DateTime.Now, interval, recurrent, eventID, context);
        }



        public uint SetTimer(DateTime startTime, TimeSpan interval, bool recurrent, TimerDelegate callback, object context)
        {
            TimerEntry entry = null;

            _currentTimerID++;
            entry = new TimerEntry(_currentTimerID, startTime, interval, recurrent, callback, context);
            _timersToSet.Add(entry);

            return entry.TimerID;
        }

        public uint SetTimer(TimeSpan interval, bool recurrent, TimerDelegate callback, object context)
        {
            return SetTimer(DateTime.Now, interval, recurrent, callback, context);
        }

        // remove timer
        public void ClearTimer(uint timerID)
        {
            // Removal waits for the next Update. Called before that Update, it stops the timer
            // from firing. Called from a timer callback, it leaves the entry in place until the
            // following Update.
            _timersToRemove.Add(timerID);
        }

        /// <summary>
        /// Returns the live entry, not a copy, looking first at active and then at pending timers.
        /// Returns null when the ID is in neither. A cleared timer is still found until the next
        /// Update removes it.
        /// </summary>
        public TimerEntry GetTimerInfo(uint timerID)
        {
            foreach (TimerEntry entry in _timerEntries)
            {
                if (entry.TimerID == timerID)
                {
                    return entry;
                }
            }

            foreach (TimerEntry entry in _timersToSet)
            {
                if (entry.TimerID == timerID)
                {
                    return entry;
                }
            }

            return null;
        }
        #endregion

        class ExpiredTimerCondition
        {
            DateTime _now;
            public ExpiredTimerCondition(DateTime now)
            {
                _now = now;
            }

            public bool ExpiredPredicate(TimerEntry timerEntry)
            {
                return !timerEntry.Recurrent && timerEntry.EndTime <= _now;
            }
        }

        class RemoveByIDCondition
        {
            uint _timerID;
            public RemoveByIDCondition(uint timerID)
            {
                _timerID = timerID;
            }

            public bool RemoveByIDPredicate(TimerEntry entry)
            {
                return entry.TimerID == _timerID;
            }
        }

    }
}
