using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Perform lookup in any possible location for asset and other stuff.
    /// Since I don't see how we actively benefit from pipeline, we going to abstract content manager
    /// with something more general - e.g. FileService
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// Read only file reading
        /// </summary>
        Stream ReadFile(String path);

        /// <summary>
        /// Write new or open existing file for write
        /// </summary>
        Stream WriteFile(String path);

        /// <summary>
        /// Read the file as pure binary
        /// </summary>
        Byte[] ReadAsBytes(String path);

        /// <summary>
        /// Write the file as pure binary
        /// </summary>
        void WriteAsBytes(String path, Byte[] bytes);

        /// <summary>
        /// Read as text
        /// </summary>
        String ReadAsString(String path);

        /// <summary>
        /// Write as text
        /// </summary>
        void WriteAsString(String path, String data);

        /// <summary>
        /// Check if file exist
        /// </summary>
        Boolean Exists(String path);

        /// <summary>
        /// Return file size
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        long GetFileSize(String path);
    }
}
