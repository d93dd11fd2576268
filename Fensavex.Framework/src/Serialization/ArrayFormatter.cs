using System;
using Fensavex.Framework.Core;
using System.IO;

namespace Fensavex.Framework.Serialization
{
  /// <summary>
  /// Binary layout: typed flag, rank, length of each dimension, element type ID for typed arrays,
  /// then per element a null flag, an optional type ID for untyped arrays, and the element's data.
  /// </summary>
  internal class ArrayFormatter : BaseFormatter
  {
    #region Public members
    public override void WriteObjectData(object obj, BinaryWriter writer)
    {
      // get type of the array element
      Type elementType = obj.GetType().GetElementType();
      Array arr = (Array)obj;

      // determine if it's one type array or not
      bool isTypedArray = IsTypedArray(elementType);

      // write the array header
      WriteArrayHeader(ParentTypeEntry.TypeID, arr, isTypedArray, writer);

      // write array elements
      WriteArray(arr, elementType, isTypedArray, writer);
    }

    public override object ReadObjectData(BinaryReader reader)
    {
      SerializableTypeEntry type = null;
      // The read order must match WriteArrayHeader and WriteArray exactly.
      bool isTypedArray = reader.ReadBoolean();

      // read array param
      int rank = reader.ReadInt32();
      int[] idx = new int[rank];
      int[] ubounds = new int[rank];

      for (int i = 0; i < idx.Length; i++)
      {
        idx[i] = 0;
        ubounds[i] = reader.ReadInt32();
      }

      int arrayTypeID = -1;

      // read type if any
      if (isTypedArray)
      {
        arrayTypeID = reader.ReadInt32();
        type = TypeRegistrar.FindSerializableTypeByID(arrayTypeID);
      }

      // create array
      Array arr = Array.CreateInstance(isTypedArray ? type.Type : typeof(Object), ubounds);

      // read array elements
      for (int i = 0; i < arr.Length; i++)
      {
        // read whether it's null or not
        bool isNull = reader.ReadBoolean();
        object objValue = null;

        if (!isNull)
        {
          if (!isTypedArray)
          {
            // read object type id
            arrayTypeID = reader.ReadInt32();
            type = TypeRegistrar.FindSerializableTypeByID(arrayTypeID);
          }

          // read object
          objValue = type.Formatter.ReadObjectData(reader);

          // An enum formatter returns the underlying value, which is turned back into the enum
          // type here.
          if (type.Type.IsEnum)
          {
            // object is an enum
            objValue = Enum.ToObject(type.Type, objValue);
          }
        }

        arr.SetValue(objValue, idx);

        // increment array index
        for (int k = 0; k < idx.Length; k++)
        {
          if (++idx[k] < ubounds[k])
          {
            break;
          }
          else
          {
            idx[k] = 0;
          }
        }
      }

      return arr;
    }

    private void WriteArrayHeader(int typeID, Array arr, bool isTyped, BinaryWriter writer)
    {
      // write whether it's a one type array or an array with random elements
      writer.Write(isTyped);

      // write array rank & lengths
      writer.Write(arr.Rank);
      for (int i = 0; i < arr.Rank; i++)
      {
        writer.Write(arr.GetLength(i));
      }
    }

    private void WriteArray(Array array, Type elementType, bool isTypedArray, BinaryWriter writer)
    {
      SerializableTypeEntry typeEntry = null;

      if (isTypedArray)
      {
        // if it's an array of one type, write the static element's ID
        typeEntry = TypeRegistrar.FindSerializableTypeByType(elementType);
        writer.Write(typeEntry.TypeID);
      }

      // write elements
      int[] idx = new int[array.Rank];
      int[] ubounds = new int[array.Rank];

      for (int i = 0; i < idx.Length; i++)
      {
        idx[i] = 0;
        ubounds[i] = array.GetLength(i);
      }

      for (int i = 0; i < array.Length; i++)
      {
        // get element
        object obj = array.GetValue(idx);

        if (obj != null)
        {
          // object is not null
          writer.Write(false);
          
          if (!isTypedArray)
          {
            // write object type if array has no typed elements
            typeEntry = TypeRegistrar.FindSerializableTypeByType(obj.GetType().IsArray ? typeof(Array) : obj.GetType());
            writer.Write(typeEntry.TypeID);
          }

          // write object value
          typeEntry.Formatter.WriteObjectData(obj, writer);
        }
        else
        {
          // object is null
          writer.Write(true);
        }

        // increment position
        for (int k = 0; k < idx.Length; k++ )
        {
          if (++idx[k] < ubounds[k])
            break;
          idx[k] = 0;
        }
      }
    }

    private bool IsTypedArray(Type elementType)
    {
      return (typeof(Object) != elementType);
    }

    #endregion
  }
}
