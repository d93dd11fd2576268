/*
 * String-keyed property bag. Reading a key that was never set gives null, setting a key replaces
 * its value, and a null key throws from the Hashtable.
 */
using System.Collections;

namespace Fensavex.Framework.Serialization.Xml
{
    public class NodeLoadingContext
    {
        private Hashtable _properties;

        public NodeLoadingContext()
        {
            _properties = new Hashtable();
        }

        public object this[string key]
        {
            get
            {
                if (_properties.ContainsKey(key))
                {
                    return _properties[key];
                }
                return null;
            }
            set { _properties[key] = value; }
        }
    }
}
