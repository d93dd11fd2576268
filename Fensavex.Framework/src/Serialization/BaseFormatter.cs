using System;
using System.IO;

namespace Fensavex.Framework.Serialization
{
    /// <summary>
    /// Represent generic serialization class that will be used to serialize an object.
    /// Each instance of BaseFormatter must provide implementation of ReadObjectData,
    /// WriteObjectData methods.
    /// </summary>
    public abstract class BaseFormatter
    {
        /// <summary>
        /// Initializes an instance of BaseFormatter class.
        /// </summary>
        public BaseFormatter()
        {
            _typeRegistrar = null;
            _typeEntry = null;
        }
        /// <summary>
        /// Initializes the object. Initialization will inform BaseFormatter object if its children are serializable objects.
        /// </summary>
        /// <param name="typeRegistrar">An instance of SerializableTypeRegistrar class. It is a store of serializable objects.</param>
        public void Init(SerializableTypeRegistrar typeRegistrar)
        {
            _typeRegistrar = typeRegistrar;
        }
        /// <summary>
        /// Performs a serialization of an object object using a writer.
        /// </summary>
        /// <param name="obj">An object to serialize</param>
        /// <param name="writer">An instance of BinaryWriter class.</param>
        public void Serialize(object obj, BinaryWriter writer)
        {
            // The type ID goes before the data so the reader can choose the formatter; Deserialize
            // reads only the data because the ID has already been consumed.
            WriteTypeID(writer);
            WriteObjectData(obj, writer);
        }
        /// <summary>
        /// Performs a deserialization of an object using a reader.
        /// </summary>
        /// <param name="reader">An instance of BinaryReader class.</param>
        /// <returns>An object serialzied using a reader.</returns>
        public object Deserialize(BinaryReader reader)
        {
            return ReadObjectData(reader);
        }

        /// <summary>
        /// Writes an unique identifier to a formatter.
        /// </summary>
        /// <param name="writer">An instance of BinaryWriter class.</param>
        public virtual void WriteTypeID(BinaryWriter writer)
        {
            // ParentTypeEntry must be set before serializing, or this throws.
            writer.Write(ParentTypeEntry.TypeID);
        }

        /// <summary>
        /// Performs a deserialization of an serializable object written inside
        /// the file.
        /// </summary>
        /// <param name="reader">An instance of BinaryReader class.</param>
        /// <param name="typeRegistrar">An instance of SerializableTypeRegistrar class.</param>
        /// <returns>An object created from data inside the file.</returns>
        public static object DeserializeNextObject(BinaryReader reader, SerializableTypeRegistrar typeRegistrar)
        {
            // Layout is a bool that is true for null, then the Int32 type ID and the formatter's
            // data; this mirrors SerializeNextObject.
            bool isNull = reader.ReadBoolean();
            if (isNull)
            {
                return null;
            }
            else
            {
                //Get ID
                Int32 id = reader.ReadInt32();

                // An ID that is not registered throws, since the rest of the stream cannot be read
                // without its formatter.
                SerializableTypeEntry typeEntry = typeRegistrar.FindSerializableTypeByID(id);
                if (typeEntry == null)
                {
                    throw new Exception();
                }
                else
                {
                    return typeEntry.Formatter.Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// Performs a serialization of an serializable object.
        /// </summary>
        /// <param name="obj">An object to serialize.</param>
        /// <param name="writer">An instance of BinaryWriter class.</param>
        /// <param name="typeRegistrar">An instance of SerializableTypeRegistrar class.</param>
        public static void SerializeNextObject(object obj, BinaryWriter writer, SerializableTypeRegistrar typeRegistrar)
        {
            if (obj == null)
            {
                writer.Write(true);
            }
            else
            {
                writer.Write(false);
                Type type = obj.GetType();
                // Every array type shares one registered entry under System.Array, so a single
                // formatter handles all arrays.
                SerializableTypeEntry typeEntry = typeRegistrar.FindSerializableTypeByType(type.IsArray ? typeof(Array) : type);
                if (typeEntry == null)
                {
                    throw new Exception();
                }
                typeEntry.Formatter.Serialize(obj, writer);
            }
        }

        /// <summary>
        /// Serializes a primitive C# type. It is a helper function that could be
        /// used to serialize C# primitive types.
        /// </summary>
        /// <param name="obj">An object to serialize.</param>
        /// <param name="typeCode">Type of the object</param>
        /// <param name="writer">An instance of BinaryWriter class.</param>
        protected void WriteSimpleType(object obj, TypeCode typeCode, BinaryWriter writer)
        {
            switch (typeCode)
            {
                case (TypeCode.Boolean):
                    {
                        writer.Write((Boolean)obj);
                        break;
                    }
                case (TypeCode.Byte):
                    {
                        writer.Write((Byte)obj);
                        break;
                    }
                case (TypeCode.DateTime):
                    {
                        // DateTime is stored as its tick count only; its Kind is not kept, and
                        // reading builds an Unspecified DateTime.
                        writer.Write(((DateTime)obj).Ticks);
                        break;
                    }
                case (TypeCode.Decimal):
                    {
                        writer.Write((Decimal)obj);
                        break;
                    }
                case (TypeCode.Double):
                    {
                        writer.Write((Double)obj);
                        break;
                    }
                case (TypeCode.Int16):
                    {
                        writer.Write((Int16)obj);
                        break;
                    }
                case (TypeCode.Int32):
                    {
                        writer.Write((Int32)obj);
                        break;
                    }
                case (TypeCode.Int64):
                    {
                        writer.Write((Int64)obj);
                        break;
                    }
                case (TypeCode.SByte):
                    {
                        writer.Write((SByte)obj);
                        break;
                    }
                case (TypeCode.Single):
                    {
                        writer.Write((Single)obj);
                        break;
                    }
                case (TypeCode.String):
                    {
                        writer.Write((String)obj);
                        break;
                    }
                case (TypeCode.UInt16):
                    {
                        writer.Write((UInt16)obj);
                        break;
                    }
                case (TypeCode.UInt32):
                    {
                        writer.Write((UInt32)obj);
                        break;
                    }
                case (TypeCode.UInt64):
                    {
                        writer.Write((UInt64)obj);
                        break;
                    }
                // Types outside this list throw; ReadSimpleType must cover the same cases with the
                // same encodings.
                default:
                    {
                        throw new Exception();
                    }
            }
        }
        /// <summary>
        /// Performs a deserialization of primitive C# type. It is a helper function
        /// that is used to deserialize C# primitive types.
        /// </summary>
        /// <param name="typeCode">Type of the file</param>
        /// <param name="reader">An instance of BinaryReader class.</param>
        /// <returns>Deserialized object of primitive C# type.</returns>
        protected object ReadSimpleType(TypeCode typeCode, BinaryReader reader)
        {
            object result = null;
            switch (typeCode)
            {
                case (TypeCode.Boolean):
                    {
                        result = reader.ReadBoolean();
                        break;
                    }
                case (TypeCode.Byte):
                    {
                        result = reader.ReadByte();
                        break;
                    }
                case (TypeCode.DateTime):
                    {
                        // Rebuilt from ticks as written by WriteSimpleType.
                        result = new DateTime(reader.ReadInt64());
                        break;
                    }
                case (TypeCode.Decimal):
                    {
                        result = reader.ReadDecimal();
                        break;
                    }
                case (TypeCode.Double):
                    {
                        result = reader.ReadDouble();
                        break;
                    }
                case (TypeCode.Int16):
                    {
                        result = reader.ReadInt16();
                        break;
                    }
                case (TypeCode.Int32):
                    {
                        result = reader.ReadInt32();
                        break;
                    }
                case (TypeCode.Int64):
                    {
                        result = reader.ReadInt64();
                        break;
                    }
                case (TypeCode.SByte):
                    {
                        result = reader.ReadSByte();
                        break;
                    }
                case (TypeCode.Single):
                    {
                        result = reader.ReadSingle();
                        break;
                    }
                case (TypeCode.String):
                    {
                        result = reader.ReadString();
                        break;
                    }
                case (TypeCode.UInt16):
                    {
                        result = reader.ReadUInt16();
                        break;
                    }
                case (TypeCode.UInt32):
                    {
                        result = reader.ReadUInt32();
                        break;
                    }
                case (TypeCode.UInt64):
                    {
                        result = reader.ReadUInt64();
                        break;
                    }
                default:
                    {
                        throw new Exception();
                    }
            }
            return result;
        }

        /// <summary>
        /// Performs serialization of an object using concrete formatter.
        /// Each instance of BaseFormatter must implement this function.
        /// </summary>
        /// <param name="obj">An object that is going to be serialized.</param>
        /// <param name="writer">An instance of BinaryWriter class.</param>
        public abstract void WriteObjectData(object obj, BinaryWriter writer);
        /// <summary>
        /// Performs deserialization of an object using concrete formatter.
        /// Each instance of BaseFormatter must implement this function.
        /// </summary>
        /// <param name="reader">An instance of BinaryReader class.</param>
        /// <returns>An object deserialized from the file.</returns>
        public abstract object ReadObjectData(BinaryReader reader);

        #region Data
        /// <summary>
        /// Set by the registrar so WriteTypeID knows which ID to write.
        /// </summary>
        public SerializableTypeEntry ParentTypeEntry
        {
            get { return _typeEntry; }
            set { _typeEntry = value; }
        }
        protected SerializableTypeRegistrar TypeRegistrar
        {
            get { return _typeRegistrar; }
        }
        #endregion

        #region Data
        private SerializableTypeRegistrar _typeRegistrar;
        private SerializableTypeEntry _typeEntry;
        #endregion

    }
}
