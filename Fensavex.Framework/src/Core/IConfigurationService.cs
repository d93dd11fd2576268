using System;

using Fensavex.Framework;
using Fensavex.Framework.Core;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Configuration access from framework modules
    /// </summary>
    /// <remarks>
    /// It is important to note that only those objects are stored in configuration that can be defined in XML data or is immutable.
    /// </remarks>
    public interface IConfigurationService
    {
        /// <summary>
        /// Return 16-bit value by name
        /// </summary>
        short GetInt16(String name);

        /// <summary>
        /// Return 32-bit value by name
        /// </summary>
        int GetInt32(String name);

        /// <summary>
        /// Return 64-bit value by name
        /// </summary>
        long GetInt64(String name);

        /// <summary>
        /// Return Byte value by name
        /// </summary>
        /// <param name="name">Name</param>
        byte GetByte(String name);

        /// <summary>
        /// Return bool value by name
        /// </summary>
        bool GetBool(String name);

        /// <summary>
        /// Return float value by name
        /// </summary>
        float GetFloat(String name);

        /// <summary>
        /// Return double value by name
        /// </summary>
        double GetDouble(String name);

        /// <summary>
        /// Return string value by name
        /// </summary>
        String GetString(String name);
    }
}
