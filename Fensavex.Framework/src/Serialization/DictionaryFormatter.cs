/*
 * Writes and reads any IDictionary as an entry count followed, for each entry, by the key's type
 * ID and data, a null flag, and, for non-null values, the value's type ID and data. Types are
 * looked up through TypeRegistrar. Reading creates an instance of the parent entry's type and
 * fills it with Add.
 */
using System;
using System.Collections;
using System.IO;

namespace Fensavex.Framework.Serialization
{
    internal class DictionaryFormatter : BaseFormatter
    {
        public override void WriteObjectData(object obj, BinaryWriter writer)
        {
            IDictionary dict = obj as IDictionary;
            writer.Write(dict.Count);
            foreach(DictionaryEntry item in dict)
            {
                // Each key's runtime type must be registered, or FindSerializableTypeByType yields
                // no entry to write with.
                SerializableTypeEntry key_entry = TypeRegistrar.FindSerializableTypeByType(item.Key.GetType());
                writer.Write(key_entry.TypeID);
                key_entry.Formatter.WriteObjectData(item.Key, writer);

                if(item.Value != null)
                {
                    // The flag means "value is null", so false comes before a value that is
                    // present.
                    writer.Write(false);
                    Type type = item.Value.GetType();
                    // Arrays of any element type are written under the single Array entry.
                    SerializableTypeEntry value_entry = TypeRegistrar.FindSerializableTypeByType(type.IsArray ? typeof(Array) : type);
                    writer.Write(value_entry.TypeID);
                    value_entry.Formatter.WriteObjectData(item.Value, writer);
                }
                else
                {
                    writer.Write(true);
                }
            }
        }

        public override object ReadObjectData(BinaryReader reader)
        {
            int num = reader.ReadInt32();
            // The dictionary type needs a parameterless constructor for Activator.CreateInstance.
            IDictionary dict = Activator.CreateInstance(ParentTypeEntry.Type) as IDictionary;

            for(int i = 0; i < num; ++i)
            {
                int typeid = reader.ReadInt32();
                SerializableTypeEntry entry = TypeRegistrar.FindSerializableTypeByID(typeid);
                object key = entry.Formatter.ReadObjectData(reader);

                bool is_null = reader.ReadBoolean();
                object value = null;
                if(!is_null)
                {
                    typeid = reader.ReadInt32();
                    entry = TypeRegistrar.FindSerializableTypeByID(typeid);
                    value = entry.Formatter.ReadObjectData(reader);
                }

                // IDictionary.Add throws on a duplicate key, so a stream holding the same key
                // twice fails to load.
                dict.Add(key, value);
            }

            return dict;
        }

        public DictionaryFormatter() : base()
        {

        }
    }
}
