using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Optional callback delegate implemented by user (e.g. if you want to active some traffic sign
    /// upon device is removed
    /// </summary>
    /// <param name="playerIndex">Player index</param>
    /// <param name="device">Used device</param>
    /// <param name="context">User defined context</param>
    /// <returns>If callback fails return False, in case of success - True</returns>
    public delegate bool FileOperationDelegate(PlayerIndex playerIndex, StorageDevice device, Object context);

    /// <summary>
    /// Called when read/write data operation is done
    /// </summary>
    /// <param name="data">Operation context</param>
    /// <param name="success">True if operation succeeded</param>
    public delegate void DataReadyDelegate(DataOperationContext data, bool success);
    
    /// <summary>
    /// Provide access to HDD of the console or some "emulated" one which is driver/file service
    /// </summary>
    public interface IStorageService
    {
        /// <summary>
        /// Read file to the memory buffer, maintaining device connectivity. When connection lost, actual data
        /// is read, when connection maintained - readable buffer is OLDER than actual data
        /// </summary>
        /// <param name="operationContext">Framework operation context</param>
        bool ReadDataAsync(DataOperationContext operationContext);

        /// <summary>
        /// Write file to the file storage, maintaining device connectivity
        /// </summary>
        /// <param name="operationContext">Framework operation context</param>
        bool WriteDataAsync(DataOperationContext operationContext);
    }
}
