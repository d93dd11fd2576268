/*
 * Bundles the values one data operation for a player carries: the container and file name, a byte
 * buffer, the DataReadyDelegate handler, and a caller's context object. The constructor fixes
 * every value except Data, which has a setter.
 */
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    public class DataOperationContext
    {
        object _context;                    // service call user context data
        byte[] _data;                       // data buffer
        DataReadyDelegate _callback;        // data ready handler
        string _containerName;              // container name
        string _fileName;                   // file name in the container
        PlayerIndex _playerIndex;           // player index

        public DataOperationContext(PlayerIndex playerIndex, object context, byte[] data, DataReadyDelegate dataReadyDelegate, string containerName, string fileName)
        {
            _context = context;
            _callback = dataReadyDelegate;
            _containerName = containerName;
            _fileName = fileName;
            _data = data;
            _playerIndex = playerIndex;
        }

        public object Context
        {
            get
            {
                return _context;
            }
        }

        public DataReadyDelegate DataReady
        {
            get
            {
                return _callback;
            }
        }

        /// <summary>
        /// Data is the only member with a setter. The buffer given to the constructor can therefore
        /// be swapped for another array, or for null, after the context exists, and any code
        /// holding the context then sees the new array.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public string ContainerName
        {
            get
            {
                return _containerName;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        public PlayerIndex PlayerIndex
        {
            get
            {
                return _playerIndex;
            }
        }
    }
}
