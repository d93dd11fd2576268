// Plain stand-in for the Torque X engine (not rebuilt): a component attached to a TorqueObject,
// and the list of an object's components.
using System.Collections;
using System.Collections.Generic;

namespace GarageGames.Torque.Core
{
    /// <summary>
    /// A component gets its Owner when its object is registered, and loses it when the object is
    /// unregistered.
    /// </summary>
    public class TorqueComponent
    {
        public TorqueComponent()
        {
        }

        public TorqueObject Owner { get; private set; }

        /// <summary>
        /// The components of the Owner, this one among them; none while there is no owner.
        /// </summary>
        public IEnumerable<TorqueComponent> Components
        {
            get { return (Owner == null) ? new TorqueComponent[0] : (IEnumerable<TorqueComponent>)Owner.Components; }
        }

        /// <summary>
        /// Called when the owner is registered; Owner is already set.
        /// </summary>
        protected virtual bool _OnRegister(TorqueObject owner)
        {
            return true;
        }

        /// <summary>
        /// Called when the owner is unregistered; Owner is still set.
        /// </summary>
        protected virtual void _OnUnregister()
        {
        }

        internal void Register(TorqueObject owner)
        {
            Owner = owner;
            _OnRegister(owner);
        }

        internal void Unregister()
        {
            _OnUnregister();
            Owner = null;
        }
    }

    /// <summary>
    /// The components of one object, in the order they were added.
    /// </summary>
    public class TorqueComponentContainer : IEnumerable<TorqueComponent>
    {
        private TorqueObject _owner;
        private List<TorqueComponent> _components;

        internal TorqueComponentContainer(TorqueObject owner)
        {
            _owner = owner;
            _components = new List<TorqueComponent>();
        }

        public int Count
        {
            get { return _components.Count; }
        }

        /// <summary>
        /// A component added to an object that is already registered is registered at once.
        /// </summary>
        public void AddComponent(TorqueComponent component)
        {
            _components.Add(component);
            if (_owner.IsRegistered)
            {
                component.Register(_owner);
            }
        }

        public IEnumerator<TorqueComponent> GetEnumerator()
        {
            return _components.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
