/*
 * Indexes each registered EventID twice, by number and by name, in static dictionaries shared by
 * the whole process.
 */
using System.Collections.Generic;

namespace Fensavex.Framework.Event
{
    /// <summary>
    /// Class used to cache event ID lookups by index and by name.
    /// </summary>
    public static class EventIDCache
    {
        static Dictionary<int, EventID> _eventIDsByID = new Dictionary<int, EventID>();
        static Dictionary<string, EventID> _eventIDsByName = new Dictionary<string, EventID>();


        /// <summary>
        /// Dictionary.Add throws on a repeated ID or name. Since the ID is stored first, a repeated
        /// name leaves the ID entry behind.
        /// </summary>
        public static void AddEventToCache(EventID eventID)
        {
            lock (_eventIDsByID)
            {
                _eventIDsByID.Add(eventID.ID, eventID);
            }

            lock (_eventIDsByName)
            {
                _eventIDsByName.Add(eventID.Name, eventID);
            }
        }

        /// <summary>
        /// Unknown keys give null, and reads take no lock.
        /// </summary>
        public static EventID GetEventIDByID(int id)
        {
            EventID eventID = null;
            _eventIDsByID.TryGetValue(id, out eventID);
            return eventID;
        }

        public static EventID GetEventIDByName(string name)
        {
            EventID eventID = null;
            _eventIDsByName.TryGetValue(name, out eventID);
            return eventID;
        }
    }
}
