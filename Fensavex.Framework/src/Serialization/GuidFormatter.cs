using System;
using System.IO;

namespace Fensavex.Framework.Serialization
{
    /// <summary>
    /// A built-in Guid formatter
    /// </summary>
    class GuidFormatter : BaseFormatter
    {
        /// <summary>
        /// Performs a serialzation of Guid from an input to an output stream.
        /// </summary>
        /// <param name="obj">A Guid object to serialize.</param>
        /// <param name="writer">An instance of BinaryWriter class.</param>
        public override void WriteObjectData(object obj, BinaryWriter writer)
        {
            // Written as the 16 bytes from ToByteArray, with no length prefix; ReadObjectData
            // relies on the fixed size.
            Guid guid = (Guid)obj;
            writer.Write(guid.ToByteArray());
        }
        /// <summary>
        /// Performs a deserialization of a Guid object.
        /// </summary>
        /// <param name="reader">An instance of BinaryReader class.</param>
        /// <returns>A deserialized Guid object.</returns>
        public override object ReadObjectData(BinaryReader reader)
        {
            return new Guid(reader.ReadBytes(16));
        }
    }//class GuidFormatter
}
