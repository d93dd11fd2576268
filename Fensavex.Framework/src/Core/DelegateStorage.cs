/*
 * Keeps delegates by string name in one dictionary. Registering under a name already in use
 * replaces the earlier delegate, and unregistering a name that is absent does nothing. A null name
 * makes the dictionary throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace Fensavex.Framework.Core
{
    public class DelegateStorage
    {
        private Dictionary<string, Delegate> _delegates = null;

        public DelegateStorage()
        {
            _delegates = new Dictionary<string, Delegate>();
        }

        public void RegisterDelegate(string name, Delegate callback)
        {
            _delegates[name] = callback;
        }

        public void UnregisterDelegate(string name)
        {
            if(_delegates.ContainsKey(name))
            {
                _delegates.Remove(name);
            }
        }

        public void ClearAll()
        {
            _delegates.Clear();
        }

        public Delegate GetDelegate(string name)
        {
            Delegate foundDelegate = null;
            // TryGetValue leaves foundDelegate null on a miss, so callers get null for an unknown
            // name and must check for it.
            _delegates.TryGetValue(name, out foundDelegate);

            return foundDelegate;
        }
    }
}
