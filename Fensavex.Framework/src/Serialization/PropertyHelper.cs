/*
 * Sets a named property on an object. A target implementing IPropertyProvider receives the name
 * and value through its own SetProperty and the call reports success; any other target is set by
 * reflection on a public property of that name, and the call returns false if there is none.
 */
using System;
using System.Reflection;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Serialization
{
    public class PropertyHelper
    {
        public static bool SetProperty(string propName, object propValue, object target)
        {
            IPropertyProvider propProvider = target as IPropertyProvider;
            bool result = false;

            if (propProvider != null)
            {
                propProvider.SetProperty(propName, propValue);
                result = true;
            }
            else
            {
                Type theType = target.GetType();
                PropertyInfo info = theType.GetProperty(propName);
                if (info != null)
                {
                    // A value that does not fit the property's type makes SetValue throw instead
                    // of returning false.
                    info.SetValue(target, propValue, null);
                }
                result = (info != null);
            }

            return result;
        }
    }

}
