using System;
using System.Reflection;


namespace Fensavex.Framework.Serialization  {
    /// <summary>
    /// Represents registration entry for a serializable type. There is 1-to-1 bound between type and type id. 
    /// Also there is one type configured to be serialized with Formatter.
    /// </summary>
    public class SerializableTypeEntry  {

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializableTypeEntry"/> class.
        /// </summary>
        /// <param name="typeID">The type ID.</param>
        /// <param name="type">The type.</param>
        /// <param name="formatter">The formatter.</param>
        public SerializableTypeEntry(int typeID, Type type, BaseFormatter formatter) {
            _typeID         = typeID;
            _type           = type;
            _formatter      = formatter;
        }

        /// <summary>
        /// Gets the type ID.
        /// </summary>
        /// <value>The type ID.</value>
        public int      TypeID      { get { return _typeID; } }
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type     Type        { get { return _type; } }
        /// <summary>
        /// Gets the formatter.
        /// </summary>
        /// <value>The formatter.</value>
        public BaseFormatter Formatter   { get { return _formatter; } }

        /// <summary>
        /// Gets all the cached fields in a type.
        /// </summary>
        /// <param name="flags">Binding flags to use during caching</param>
        /// <returns>Array of all cached fields matching description</returns>
        public FieldInfoEntry[] GetCachedFields(BindingFlags flags) {
            // Only the most recent flags are cached. Alternating flags rebuilds the array on every
            // call, and callers share the returned array.
            if (_cachedFields == null || flags != _cachedFlags) {
                FieldInfo[] fields = _type.GetFields(flags);

                _cachedFields           = new FieldInfoEntry[fields.Length];

                for (int i = 0; i < fields.Length; i++) {
                    _cachedFields[i] = new FieldInfoEntry();

                    _cachedFields[i].Field          = fields[i];                    
                    _cachedFields[i].Serializable   = IsFieldSerializable(fields[i]);
                }

                _cachedFlags            = flags;
            }
            
            return _cachedFields;
        }

        private bool IsFieldSerializable(FieldInfo fieldInfo) {
            // The framework's own marker is looked for. The inherit argument is ignored for fields,
            // so only attributes on the field itself count.
            object[] attrArray = fieldInfo.GetCustomAttributes(typeof(NonSerializedAttribute), true);
            return attrArray == null || attrArray.Length == 0;
        }

        #region private variables - not exposed
        private int             _typeID;
        private Type            _type;
        private BaseFormatter   _formatter;

        private FieldInfoEntry[]    _cachedFields;
        private BindingFlags        _cachedFlags;
        #endregion
    }
}
