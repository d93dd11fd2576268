/*
 * Caches, per type, the instance methods that carry HandleEventAttribute or a derived attribute,
 * together with those attributes. GetMethods fills the cache lazily from CreateMethodInfo, so a
 * type is reflected over once after its first successful scan.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fensavex.Framework.UI
{
    public class TypeMethodStorage
    {
        private Dictionary<Type, MethodInfoItem[]> _methods;
        // Base attribute type
        protected static Type BaseAttributeType = typeof(HandleEventAttribute);

        public TypeMethodStorage()
        {
            _methods = new Dictionary<Type, MethodInfoItem[]>();
        }

        /// <summary>
        /// A type with no attributed methods yields null, which isn't stored, so that type is
        /// scanned again on every call.
        /// </summary>
        public MethodInfoItem[] GetMethods(Type type)
        {
            MethodInfoItem[] result = null;
            if (_methods.TryGetValue(type, out result) == false)
            {
                result = CreateMethodInfo(type);
                if (result != null)
                {
                    _methods[type] = result;
                }
            }
            return result;
        }

        protected MethodInfoItem[] CreateMethodInfo(Type type)
        {
            MethodInfoItem[] result = null;
            // Public and non-public instance methods are included; static methods are not.
            MethodInfo[] methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (methods != null)
            {
                List<MethodInfoItem> methodInfos = new List<MethodInfoItem>(8);

                for (int i = 0; i < methods.Length; i++)
                {
                    MethodInfo method = methods[i];
                    // Inherit is true, so an override without attributes keeps those of the
                    // method it overrides.
                    var attributes = method.GetCustomAttributes(BaseAttributeType, true);
                    if (attributes != null && attributes.Length > 0)
                    {
                        MethodInfoItem info = new MethodInfoItem();
                        info.MethodName = method.Name;
                        // Copied into a typed array so callers can read the attributes without
                        // casting.
                        info.Attributes = new HandleEventAttribute[attributes.Length];

                        for (int j = 0; j < attributes.Length; j++)
                        {
                            info.Attributes[j] = (HandleEventAttribute)attributes[j];
                        }

                        methodInfos.Add(info);
                    }
                }

                // A type with no matches gives null rather than an empty array.
                if (methodInfos.Count > 0)
                {
                    result = methodInfos.ToArray();
                }
            }

            return result;
        }
    }
}
