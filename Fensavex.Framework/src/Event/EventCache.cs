/*
 * Stores pending events as pairs of an EventID and its arguments, kept in the order they were
 * added. Peek and Get treat the cache as a stack and read or remove the newest entry. PeekAt and
 * GetAt work at any position. GetByID removes the oldest entry with a given ID. Every removal
 * shifts the later entries down by one.
 */
using System;
using System.Collections;

namespace Fensavex.Framework.Event
{
    /// <summary>
    /// One stored event; its ID and arguments cannot change after construction.
    /// </summary>
    public class EventCacheEntry
    {
        private EventID _event_ID;
        private EventComponentArgs _args;

        public EventCacheEntry( EventID event_ID, EventComponentArgs args )
        {
            _event_ID = event_ID;
            _args = args;
        }

        public EventID Event_ID
        {
            get
            {
                return _event_ID;
            }
        }

        public EventComponentArgs Args
        {
            get
            {
                return _args;
            }
        }
    }

    public class EventCache
    {
        private ArrayList _messageCache = new ArrayList();

        public void Add( EventID event_ID, EventComponentArgs args )
        {
            EventCacheEntry entry = new EventCacheEntry( event_ID, args );
            _messageCache.Add( entry );
        }

        /// <summary>
        /// On an empty cache lastIndex is -1 and the ArrayList indexer throws
        /// ArgumentOutOfRangeException, so check IsEmpty first.
        /// </summary>
        public EventCacheEntry Peek()
        {
            int lastIndex = _messageCache.Count - 1;
            return (EventCacheEntry)_messageCache[lastIndex];
        }

        /// <summary>
        /// Removes from the end, last in first out. For example, after Add(A) and then Add(B), the
        /// first Get returns B and the next returns A. It throws on an empty cache, just as Peek
        /// does.
        /// </summary>
        public EventCacheEntry Get()
        {
            int lastIndex = _messageCache.Count - 1;
            EventCacheEntry entry = (EventCacheEntry)_messageCache[lastIndex];

            _messageCache.RemoveAt( lastIndex );

            return entry;
        }

        public int GetCount()
        {
            return _messageCache.Count;
        }

        public EventCacheEntry PeekAt( int index )
        {
            if (index < 0 || index >= _messageCache.Count)
            {
                throw new ArgumentOutOfRangeException( "index" );
            }

            return (EventCacheEntry)_messageCache[index];
        }

        /// <summary>
        /// Removing an entry shifts every later one down by one. After GetAt(1) on entries [A, B,
        /// C], C is at index 1, so indices taken earlier no longer point to the same entries.
        /// </summary>
        public EventCacheEntry GetAt( int index )
        {
            if (index < 0 || index >= _messageCache.Count)
            {
                throw new ArgumentOutOfRangeException( "index" );
            }

            EventCacheEntry entry = (EventCacheEntry)_messageCache[index];

            _messageCache.RemoveAt( index );

            return entry;
        }

        /// <summary>
        /// Scans from the oldest entry. It removes and returns only the first match, so later
        /// entries with the same ID stay queued. Returns null when no entry matches.
        /// </summary>
        public EventCacheEntry GetByID( EventID eventID )
        {
            for (int i = 0; i < _messageCache.Count; i++)
            {
                EventCacheEntry entry = (EventCacheEntry)_messageCache[i];
                if (entry.Event_ID == eventID)
                {
                    _messageCache.RemoveAt( i );
                    return entry;
                }
            }
            return null;
        }

        public bool IsEmpty()
        {
            return ( 0 == _messageCache.Count );
        }
    }
}
