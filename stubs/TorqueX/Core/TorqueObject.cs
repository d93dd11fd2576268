// Plain stand-in for the Torque X engine (not rebuilt): an object kept by name in the
// TorqueObjectDatabase, carrying components.
using System;

namespace GarageGames.Torque.Core
{
    /// <summary>
    /// An object the database can hold. Registering it registers its components.
    /// </summary>
    public class TorqueObject
    {
        private TorqueComponentContainer _components;

        public TorqueObject()
        {
            _components = new TorqueComponentContainer(this);
        }

        /// <summary>
        /// Name the database finds the object by; several objects may share one.
        /// </summary>
        public string Name { get; set; }

        public TorqueComponentContainer Components
        {
            get { return _components; }
        }

        public bool HasComponents
        {
            get { return _components.Count > 0; }
        }

        /// <summary>
        /// Given by the database at registration, counting up from 1.
        /// </summary>
        public uint ObjectId { get; internal set; }

        public bool IsRegistered { get; internal set; }

        /// <summary>
        /// True once the object has been unregistered, until it is registered again.
        /// </summary>
        public bool IsUnregistered { get; internal set; }

        /// <summary>
        /// The database the object is registered with, or null.
        /// </summary>
        public TorqueObjectDatabase Manager
        {
            get { return IsRegistered ? TorqueObjectDatabase.Instance : null; }
        }

        /// <summary>
        /// Called by the database after the object and its components are registered.
        /// </summary>
        public Action<TorqueObject> OnRegistered { get; set; }

        // Plain values with no engine behind them; UIContainer.GetProperty reads them only to box
        // them.
        public object Folder { get; set; }
        public object ObjectType { get; set; }
        public bool Pool { get; set; }
        public bool PoolWithComponents { get; set; }
        public bool IsTemplate { get; set; }
        public bool IsPersistent { get; set; }
        public bool Notched { get; set; }
        public bool MarkForDelete { get; set; }
        public string AutoName { get; set; }
    }
}
