/*
 * Pairs a reflected field with a flag for whether it is serialized.
 */
using System;
using System.Reflection;

namespace Fensavex.Framework.Serialization {
    public class FieldInfoEntry {
        public FieldInfo Field;
        public bool Serializable;
    }
}
