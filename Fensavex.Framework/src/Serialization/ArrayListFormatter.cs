using System;
using System.Collections;
using System.IO;

namespace Fensavex.Framework.Serialization
{
    //Built-in ArrayList implementation
    class ArrayListFormatter : BaseFormatter
    {
        public override void WriteObjectData(object obj, BinaryWriter writer)
        {
            ArrayList arrayList = (ArrayList)obj;
            //Write Array size
            writer.Write(arrayList.Count);

            //Count could be 0
            for (int i = 0; i < arrayList.Count; i++)
            {
                object item = arrayList[i];
                if (item != null)
                {
                    writer.Write(false); //Is Null

                    // Item types must be registered; an unregistered type makes typeEntry null and
                    // throws. Arrays are looked up under their registered System.Array entry.
                    SerializableTypeEntry typeEntry = TypeRegistrar.FindSerializableTypeByType(item.GetType().IsArray ? typeof(Array) : item.GetType());
                    writer.Write(typeEntry.TypeID);
                    // WriteObjectData is called directly because the ID was already written, so
                    // the formatter's own ID is not written twice.
                    typeEntry.Formatter.WriteObjectData(item, writer);
                }
                else
                {
                    writer.Write(true); //isNull
                }
            }
        }

        public override object ReadObjectData(BinaryReader reader)
        {

            // A count of 0 yields an empty list; null items are kept in their positions.
            int arraySize = reader.ReadInt32();
            ArrayList arrayList = new ArrayList(arraySize);
            for (int i = 0; i < arraySize; i++)
            {
                bool isNull = reader.ReadBoolean();
                object item = null;
                if (!isNull)
                {
                    int typeID = reader.ReadInt32();
                    SerializableTypeEntry typeEntry = TypeRegistrar.FindSerializableTypeByID(typeID);
                    item = typeEntry.Formatter.ReadObjectData(reader);
                    // An enum formatter returns the underlying value, which is turned back into
                    // the enum type here, as ArrayFormatter does.
                    if (typeEntry.Type.IsEnum)
                    {
                        item = Enum.ToObject(typeEntry.Type, item);
                    }
                }
                arrayList.Add(item);
            }

            return arrayList;
        }

    }//class ArrayListFormatter
}
