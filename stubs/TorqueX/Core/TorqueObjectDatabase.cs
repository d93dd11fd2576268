// Plain stand-in for the Torque X engine (not rebuilt): the registry of live objects, found by
// name. The engine renders the registered scene objects each frame.
using System.Collections.Generic;

namespace GarageGames.Torque.Core
{
    public class TorqueObjectDatabase
    {
        private static readonly TorqueObjectDatabase _instance = new TorqueObjectDatabase();

        // Scene files are loaded on another thread and look materials up by name, so the list is
        // locked.
        private List<TorqueObject> _objects = new List<TorqueObject>();
        private uint _lastObjectId;

        public static TorqueObjectDatabase Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Adds the object (names need not be unique), sets each component's Owner and calls its
        /// _OnRegister. Registering a registered object again does nothing.
        /// </summary>
        public void Register(TorqueObject obj)
        {
            if (obj.IsRegistered)
            {
                return;
            }

            lock (_objects)
            {
                obj.ObjectId = ++_lastObjectId;
                _objects.Add(obj);
            }
            obj.IsRegistered = true;
            obj.IsUnregistered = false;

            foreach (TorqueComponent component in obj.Components)
            {
                component.Register(obj);
            }

            if (obj.OnRegistered != null)
            {
                obj.OnRegistered(obj);
            }
        }

        /// <summary>
        /// Removes the object; each component's _OnUnregister is called and its Owner cleared.
        /// </summary>
        public void Unregister(TorqueObject obj)
        {
            lock (_objects)
            {
                if (!_objects.Remove(obj))
                {
                    return;
                }
            }

            foreach (TorqueComponent component in obj.Components)
            {
                component.Unregister();
            }

            obj.IsRegistered = false;
            obj.IsUnregistered = true;
        }

        /// <summary>
        /// The first registered object with this name, or null.
        /// </summary>
        public TorqueObject FindObject(string name)
        {
            if (name == null)
            {
                return null;
            }

            lock (_objects)
            {
                return _objects.Find(delegate(TorqueObject obj) { return obj.Name == name; });
            }
        }

        /// <summary>
        /// A copy of the registered objects in registration order, for the per-frame render.
        /// </summary>
        internal TorqueObject[] GetObjects()
        {
            lock (_objects)
            {
                return _objects.ToArray();
            }
        }
    }
}
