/*
 * A data-less attribute that serves only as a marker.
 */
using System;

namespace Fensavex.Framework.Serialization
{
    public class NonSerializedAttribute : Attribute
    {
        public NonSerializedAttribute()
        {
        }
    }
}
