/*
 * Assigns numbers to every public EventID field of the classes marked with EventIDAttribute in
 * TypeHelper.PrivateAssemblies. Fields are collected under the key "FullTypeName.FieldName",
 * sorted ordinally, and numbered in that sorted order. The numbering therefore does not depend on
 * the order in which reflection returns assemblies, types or fields. Each new EventID, named by
 * its key, is written into its static field and registered in EventIDCache.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Event
{
    /// <summary>
    /// class to find all decorated event ID-s and initialize them.
    /// </summary>
    public class EventInitialiser
    {
        /// <summary>
        /// This counter is shared across calls and never reset. A second Init continues numbering
        /// from the last value, and EventIDCache then throws on the repeated names.
        /// </summary>
        static int _id;

        class EventInitEntry : IComparable
        {
            string _key;
            FieldInfo _field;

            public EventInitEntry(string key, FieldInfo field)
            {
                _key = key;
                _field = field;
            }

            public string Key
            {
                get
                {
                    return _key;
                }
            }

            public FieldInfo Field
            {
                get
                {
                    return _field;
                }
            }

            public int CompareTo(object obj)
            {
                EventInitEntry entry = (EventInitEntry)obj;
                // Ordinal comparison keeps the order the same under any culture.
                return string.CompareOrdinal(_key, entry.Key);
            }
        }


        public static void Init()
        {
            Assembly[] assemblies = TypeHelper.PrivateAssemblies;
            List<EventInitEntry> list = new List<EventInitEntry>();

            foreach (Assembly assembly in assemblies)
            {
                // loop through assemblies and find classes with EventID attribute.
                Type[] types = assembly.GetTypes();

                foreach (Type class_type in types)
                {
                    // event class
                    if (IsEventClass(class_type))
                    {
                        // get all the fields into list for later sorting.
                        FieldInfo[] field_infos = class_type.GetFields();

                        foreach(FieldInfo fieldInfo in field_infos)
                        {
                            // event definition, make class_name.field_name to string and store into list.
                            if(typeof(EventID) == fieldInfo.FieldType)
                            {
                                EventInitEntry entry = new EventInitEntry(
                                    string.Format("{0}.{1}", fieldInfo.ReflectedType.FullName, fieldInfo.Name),
                                    fieldInfo);
                                
                                list.Add(entry);
                            }
                        }
                    }
                }
            }

            list.Sort();

            for (int index = 0; index < list.Count; ++index)
            {
                // unique index. Starting from one.
                int final_index = System.Threading.Interlocked.Increment(ref _id);
                
                EventID eventID = new EventID(final_index, list[index].Key);

                // set the static field through reflection.
                list[index].Field.SetValue(null, eventID);
                
                // store in name manager.
                EventIDCache.AddEventToCache(eventID);
            }
        }

        static bool IsEventClass(Type type)
        {
            // has EventID attribute
            object[] objects = type.GetCustomAttributes(typeof(EventIDAttribute), true);
            // Passing true above also counts classes that inherit the attribute from a marked base
            // class.
            return objects != null && objects.Length > 0;
        }
    }
}
