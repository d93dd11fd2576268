using System;
using System.Collections.Generic;


namespace Fensavex.Framework.Serialization {
    /// <summary>
    /// Registration utility for the serialized types
    /// </summary>
    public class SerializableTypeRegistrar {
        /// <summary>
        /// Thread unsafe serializable type registrar.
        /// </summary>
        public SerializableTypeRegistrar() {
            _entriesByTypeID    =   new Dictionary<int, SerializableTypeEntry>();
            _entriesByType      =   new Dictionary<Type, SerializableTypeEntry>();

            _currentTypeID      =   0;
        }

        /// <summary>
        /// Registers the serializable type with a formatter.
        /// </summary>
        /// <param name="type">Type to register.</param>
        /// <param name="formatter">Formatter to use with that type.</param>
        /// <returns>Always true.</returns>
        public bool RegisterSerializableType(Type type, BaseFormatter formatter) {
            // IDs start at 1 and follow registration order, so peers must register the same types
            // in the same order to agree on IDs.
            _currentTypeID++;

            SerializableTypeEntry entry = new SerializableTypeEntry(_currentTypeID, type, formatter);
            // Links the formatter to its entry. Reusing one formatter for another type moves the
            // link to the last entry.
            formatter.ParentTypeEntry   = entry;
            
            // Registering the same type again replaces its entry, but the old ID still resolves to
            // the old entry.
            _entriesByType[type]        = entry;
            _entriesByTypeID[entry.TypeID] = entry;

            return true;
        }

        /// <summary>
        /// Finds the registered serializable type by its id.
        /// </summary>
        /// <param name="typeID">The type ID.</param>
        /// <returns>Entry assosiated with this typeID or null</returns>
        public SerializableTypeEntry FindSerializableTypeByID(int typeID) {
            SerializableTypeEntry entry = null;
            _entriesByTypeID.TryGetValue(typeID, out entry);
            return entry;
        }

        /// <summary>
        /// Finds the registered serializable type by the type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Entry for the type or null if the type is not registered</returns>
        public SerializableTypeEntry FindSerializableTypeByType(Type type) {
            SerializableTypeEntry entry = null;
            _entriesByType.TryGetValue(type, out entry);
            return entry;
        }

        #region private variables - not exposed
        private Dictionary<int, SerializableTypeEntry>  _entriesByTypeID;
        private Dictionary<Type, SerializableTypeEntry> _entriesByType;
        
        private int                                     _currentTypeID;
        #endregion
    }
}
