using System.Collections.Generic;
using GarageGames.Torque.Core;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI
{
    /// <summary>
    /// Component that assign/attach code behind code on particular
    /// UIControl, UIContainer, UIScene or any of other UI based components
    /// Most of derived components from this one will be attached in
    /// script file. This component will extend TorqueComponent that
    /// code behind function is assigned. Also UILib will use extra
    /// features of this component for initializing certain functionality.
    /// Also UILib framework will prefer this type of components over
    /// other TorqueComponent based components
    /// </summary>
    public class CodeBehindComponent : TorqueComponent, IEventHandler, IDelegateProvider, IFensavexDisposable
    {
        /// <summary>
        /// UI Event Helper
        /// </summary>
        protected UILibEventHelper _eventHelper;

        /// <summary>
        /// Delegates that will be used for event handling
        /// </summary>
        protected Dictionary<string, System.Delegate> _delegates;

        /// <summary>
        /// Delegates must be registered before the helper reads attributed methods, because Add
        /// resolves each method by its registered delegate name.
        /// </summary>
        public CodeBehindComponent() : base()
        {
            _delegates = new Dictionary<string, System.Delegate>();
            OnRegisterDelegates();
            _eventHelper = new UILibEventHelper();
            _eventHelper.Add(this);
        }

        #region IEventHandler Members

        /// <summary>
        /// Custom implementation for event processing
        /// </summary>
        /// <param name="eventID">Registered event ID <see cref="EventID"/> or higher</param>
        /// <param name="eventArgs">Event data <see cref="EventArgs"/> or EventArgs based class instance</param>
        /// <returns>True if event worked. False otherwise.</returns>
        public virtual bool ProcessEvent(EventID eventID, EventComponentArgs eventArgs)
        {
            return _eventHelper.ProcessEvent(eventID, eventArgs);
        }

        #endregion IEventHandler Members

        #region IDelegateProvider Members

        public System.Delegate GetDelegateByName(string delegateName)
        {
            System.Delegate result = null;
            _delegates.TryGetValue(delegateName, out result);
            return result;
        }

        #endregion IDelegateProvider Members

        /// <summary>
        /// The host is told about this component before base registration runs.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            ITorqueComponentHost hostOwner = owner as ITorqueComponentHost;
            if (hostOwner != null)
            {
                hostOwner.OnComponentAdded(this);
            }

            return base._OnRegister(owner);
        }

        /// <summary>
        /// The host is told about removal before base unregistration runs.
        /// </summary>
        protected override void _OnUnregister()
        {
            ITorqueComponentHost hostOwner = Owner as ITorqueComponentHost;
            if (hostOwner != null)
            {
                hostOwner.OnComponentRemoved(this);
            }

            base._OnUnregister();
        }

        /// <summary>
        /// Override to call RegisterDelegate; it runs inside the base constructor, before derived
        /// constructor bodies.
        /// </summary>
        protected virtual void OnRegisterDelegates()
        {
        }

        /// <summary>
        /// Register delegate for event processing
        /// </summary>
        /// <param name="name">Name of a delegate</param>
        /// <param name="handler">Delegate to process certain event</param>
        protected void RegisterDelegate(string name, System.Delegate handler)
        {
            // Registering an existing name replaces the earlier delegate.
            _delegates[name] = handler;
        }

        /// <summary>
        /// Unregister delegate if it was registered
        /// </summary>
        /// <param name="name">Name of the delegate that provided during registration</param>
        /// <param name="handler">New handler (shouldn't be used)</param>
        protected void UnregisterDelegate(string name, System.Delegate handler)
        {
            if (_delegates.ContainsKey(name))
            {
                _delegates.Remove(name);
            }
        }

        /// <summary>
        /// Removes all event service subscriptions of this component if the service exists, then
        /// drops the helper's categories.
        /// </summary>
        public virtual void FensavexDispose()
        {
            IEventService service = GameServices<IEventService>.GetService();
            if (service != null)
            {
                service.UnsubscribeAll(this);
            }

            _eventHelper.Dispose();
        }
    }
}
