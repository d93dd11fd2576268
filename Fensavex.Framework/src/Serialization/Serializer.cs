/*
 * Writes one object per call through BaseFormatter with the given type registrar, and reads back
 * every object in the stream until its end.
 */
using System;
using System.IO;
using System.Collections;

namespace Fensavex.Framework.Serialization
{
    public class Serializer
    {
        private SerializableTypeRegistrar _typeRegistrar = null;

        public Serializer(SerializableTypeRegistrar typeRegistrar)
        {
            _typeRegistrar = typeRegistrar;
        }

        public void Serialize(object obj, BinaryWriter writer)
        {
            if(obj == null || writer == null)
                throw new ArgumentNullException();

            BaseFormatter.SerializeNextObject(obj, writer, _typeRegistrar);
        }

        public object[] Deserialize(BinaryReader reader)
        {
            if(reader == null)
                throw new ArgumentNullException();

            ArrayList objs = new ArrayList();
            // Needs a stream that supports Position and Length; reading stops only at the stream's
            // end.
            while(reader.BaseStream.Position < reader.BaseStream.Length)
            {
                object obj = BaseFormatter.DeserializeNextObject(reader, _typeRegistrar);
                objs.Add(obj);
            }

            // An empty stream yields null rather than an empty array.
            if(objs.Count <= 0) return null;
            return objs.ToArray();
        }
    }
}
