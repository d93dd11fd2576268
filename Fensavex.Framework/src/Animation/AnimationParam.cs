/*
 * Holds one named animation parameter: a name, an untyped value and an interpolation mode. The
 * same three fields can be read and written through the typed properties or through the
 * string-keyed SetProperty and GetProperty of IPropertyProvider, and both paths go through the
 * same properties, so they always see the same state.
 */
using System;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Animation
{
    public class AnimationParam : IPropertyProvider
    {
        private string _paramName;
        private Object _value;
        private AnimInterpolationType _ipolType;

        /// <summary>
        /// Leaves the name and value null and the interpolation at None until they are set.
        /// </summary>
        public AnimationParam()
        {
            _paramName = null;
            _value = null;
            _ipolType = AnimInterpolationType.None;
        }

        public AnimationParam( string paramName, Object paramValue, AnimInterpolationType ipolType )
        {
            _paramName = paramName;
            _value = paramValue;
            _ipolType = ipolType;
        }

        public string ParameterName
        {
            get { return _paramName; }
            set { _paramName = value; }
        }

        public Object ParameterValue
        {
            get { return _value; }
            set { _value = value; }
        }

        public AnimInterpolationType InterpolationType
        {
            get { return _ipolType; }
            set { _ipolType = value; }
        }

        /// <summary>
        /// Keys must match a property name exactly, with the same case. A value of the wrong type
        /// fails at the cast with InvalidCastException. Any other key throws
        /// InvalidOperationException, so unknown names are never ignored.
        /// </summary>
        public void SetProperty( string propName, object propValue )
        {
            switch (propName)
            {
                case "ParameterName":
                    this.ParameterName = (string)propValue;
                    break;
                case "ParameterValue":
                    this.ParameterValue = propValue;
                    break;
                case "InterpolationType":
                    this.InterpolationType = (AnimInterpolationType)propValue;
                    break;
                default:
                    throw new InvalidOperationException();

            }
        }

        /// <summary>
        /// Uses the same three keys as SetProperty and throws InvalidOperationException for any
        /// other name, so callers cannot test for a key by reading it.
        /// </summary>
        public object GetProperty( string propName )
        {
            switch (propName)
            {
                case "ParameterName":
                    return this.ParameterName;
                case "ParameterValue":
                    return this.ParameterValue;
                case "InterpolationType":
                    return this.InterpolationType;
                default:
                    throw new InvalidOperationException();

            }
        }
    }
}
