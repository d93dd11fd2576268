// Stand-in for XNA's Xbox LIVE parts (Microsoft.Xna.Framework.Storage), which MonoGame lacks; not
// rebuilt: the one storage device is a folder on disk.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The one device: the folder named by the FENSAVEX_STORAGE environment setting, by default
    /// XnaLive/Storage under the user's local application data (or the temp folder).
    /// </summary>
    public sealed class StorageDevice
    {
        private const string RootSetting = "FENSAVEX_STORAGE";
        private static StorageDevice _device;
        private static readonly object _deviceLock = new object();

        private string _rootPath;

        private StorageDevice(string rootPath)
        {
            _rootPath = rootPath;
        }

        internal static StorageDevice TheDevice
        {
            get
            {
                lock (_deviceLock)
                {
                    if (_device == null)
                    {
                        string root = Environment.GetEnvironmentVariable(RootSetting);
                        if (string.IsNullOrWhiteSpace(root))
                        {
                            string baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                            if (string.IsNullOrEmpty(baseFolder))
                            {
                                baseFolder = Path.GetTempPath();
                            }
                            root = Path.Combine(baseFolder, "XnaLive", "Storage");
                        }
                        _device = new StorageDevice(Path.GetFullPath(root));
                    }
                    return _device;
                }
            }
        }

        /// <summary>
        /// Connected while its folder is there or can be made.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(_rootPath);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The container is the subfolder titleName, made when missing.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            if (string.IsNullOrEmpty(titleName))
            {
                throw new ArgumentNullException("titleName");
            }
            if (!IsConnected)
            {
                throw new InvalidOperationException("The storage device is not connected.");
            }
            string path = System.IO.Path.Combine(_rootPath, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private string _path;

        internal StorageContainer(string path)
        {
            _path = path;
        }

        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Nothing is held open.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
