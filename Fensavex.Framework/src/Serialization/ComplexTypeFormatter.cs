/*
 * Writes and reads objects of the parent type field by field through reflection, using the cached
 * public and non-public instance fields in one fixed order. Each serializable field becomes a null
 * flag, followed for a non-null value by its registered type ID and that type's own formatter
 * output. Reading mirrors that order: it creates the object with Activator.CreateInstance and sets
 * each field from the nested formatters. Types lacking the Serializable type attribute are
 * rejected on both paths.
 */
using System;
using System.Reflection;
using System.IO;

namespace Fensavex.Framework.Serialization
{
    internal class ComplexTypeFormatter : BaseFormatter
    {
        public override void WriteObjectData(object obj, BinaryWriter writer)
        {
            // The Serializable type attribute flag is what [Serializable] sets; without it both
            // writing and reading throw.
            if (!IsSerializable(ParentTypeEntry.Type))
            {
                throw new Exception();
            }

            BindingFlags bindingAttr = BindingFlags.Instance | BindingFlags.Public |
                                       BindingFlags.NonPublic;

            // The stream carries no field names, so reading and writing depend on GetCachedFields
            // returning the same order for the same flags.
            FieldInfoEntry[] fields = ParentTypeEntry.GetCachedFields(bindingAttr);
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo field = fields[i].Field;
                // Fields not marked serializable are skipped and take no bytes.
                if (fields[i].Serializable)
                {
                    object fieldValue = field.GetValue(obj);
                    if (fieldValue == null)
                    {
                        // fieldValue is null, write true for a null flag
                        writer.Write(true);
                    }
                    else
                    {
                        // Are we dealing with an array?
                        Type fieldType = fieldValue.GetType();
                        // The lookup uses the value's runtime type, so a derived value is written
                        // with its own ID, and every array shares the entry registered for Array.
                        SerializableTypeEntry typeEntry = TypeRegistrar.FindSerializableTypeByType(fieldType.IsArray ? typeof(Array) : fieldType);

                        // Write false since fieldValue in not null
                        writer.Write(false);
                        // Write the type id
                        writer.Write(typeEntry.TypeID);

                        // Write the sub object
                        typeEntry.Formatter.WriteObjectData(fieldValue, writer);
                    }
                }
            }
        }

        public override object ReadObjectData(BinaryReader reader)
        {
            if (!IsSerializable(ParentTypeEntry.Type))
            {
                throw new Exception();
            }

            BindingFlags bindingAttr = BindingFlags.Instance | BindingFlags.Public |
                                       BindingFlags.NonPublic;

            FieldInfoEntry[] fields = ParentTypeEntry.GetCachedFields(bindingAttr);

            // Create an instance of the object
            object obj = Activator.CreateInstance(ParentTypeEntry.Type);

            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo field = fields[i].Field;
                if (fields[i].Serializable)
                {
                    // A null field takes one byte; a non-null one takes the flag, the ID the
                    // reader expects as an Int32, then the nested data.
                    bool fieldNull = reader.ReadBoolean();

                    object fieldValue = null;
                    if (!fieldNull)
                    {
                        int typeID = reader.ReadInt32();
                        SerializableTypeEntry typeEntry = TypeRegistrar.FindSerializableTypeByID(typeID);

                        fieldValue = typeEntry.Formatter.ReadObjectData(reader);
                    }

                    // A field read as null is set to null explicitly, overwriting any constructor
                    // default.
                    field.SetValue(obj, fieldValue);
                }
            }

            return obj;
        }

        private bool IsSerializable(Type type)
        {
            return ((type.Attributes & TypeAttributes.Serializable) != 0);
        }
    }
}
