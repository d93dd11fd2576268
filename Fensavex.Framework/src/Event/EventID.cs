/*
 * Gives events an identity, EventID, whose equality and hash code depend only on the integer ID.
 * EventIDAttribute marks the classes whose public EventID fields EventInitialiser fills in, and
 * the fields of BaseEventIDs and GlobalGameEvent stay null until then.
 */
using System;

namespace Fensavex.Framework.Event
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class EventIDAttribute : Attribute
    {
    }

    public class EventID
    {
        string _name;
        int _id;

        public EventID(int id, string name)
        {
            _id = id;
            _name = name;
        }

        public override int  GetHashCode()
        {
            return _id;
        }

        public override bool Equals(object obj)
        {
            EventID id = obj as EventID;
            if (id != null)
            {
                return id.ID == _id;
            }

            // Objects that are not EventIDs fall back to reference equality, and the name never
            // affects equality.
            return base.Equals(obj);
        }

        public int ID
        {
            get
            {
                return _id;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
    }

    [EventID]
    public class BaseEventIDs
    {
        public static EventID ErrorInvalidEventID;
    }

    [EventID]
    public class GlobalGameEvent
    {
        public static EventID RequestGameExit;
    }
}
