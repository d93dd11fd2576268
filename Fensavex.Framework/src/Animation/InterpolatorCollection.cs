/*
 * Maps a Type to the IValueInterpolator that handles it. Registering a type again replaces its
 * earlier entry. Looking up an unregistered type returns null instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace Fensavex.Framework.Animation
{
    public class InterpolatorCollection
    {
        #region Class Members
        private Dictionary<Type, IValueInterpolator> _ipolMap;
        #endregion

        public InterpolatorCollection()
        {
            _ipolMap = new Dictionary<Type, IValueInterpolator>();
        }

        public void RegisterInterpolator(Type type, IValueInterpolator ipol)
        {
            _ipolMap[type] = ipol;
        }

        public IValueInterpolator GetInterpolator(Type type)
        {
            IValueInterpolator ipol = null;
            _ipolMap.TryGetValue(type, out ipol);
            return ipol;
        }
    }
}
