/*
 * Serializes values of simple types by taking the TypeCode of the type in ParentTypeEntry and
 * passing it to the inherited WriteSimpleType or ReadSimpleType. Both directions therefore pick
 * the encoding from the same type.
 */
using System;
using System.IO;

namespace Fensavex.Framework.Serialization
{
    /// <summary>
    /// Class used to serialize simple types.
    /// </summary>
    class SimpleTypesFormatter : BaseFormatter
    {
        #region BaseFormatter
        public override void WriteObjectData(object obj, BinaryWriter writer)
        {
            WriteSimpleType(obj, Type.GetTypeCode(ParentTypeEntry.Type), writer);
        }

        public override object ReadObjectData(BinaryReader reader)
        {
            return ReadSimpleType(Type.GetTypeCode(ParentTypeEntry.Type), reader);
        }
        #endregion
    }
}
