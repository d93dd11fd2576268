/*
 * Game component that implements IFileService on top of System.IO, passing every path through
 * PlatformPath first. ReadFile and WriteFile return raw streams, and the caller must dispose them.
 * The byte and string helpers open those same streams and close them before returning, and
 * Initialize and Update add nothing to the GameComponent base.
 */
using System.IO;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    public class FileServiceComponent : GameComponent, IFileService
    {
        public FileServiceComponent(Game game)
            : base(game)
        {
                        
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public Stream ReadFile(string path)
        {
            return File.OpenRead(PlatformPath(path));
        }

        public Stream WriteFile(string path)
        {
            // FileMode.Create truncates an existing file or creates a new one, so every write
            // replaces the whole file.
            return File.Open(PlatformPath(path), FileMode.Create, FileAccess.Write);
        }

        public byte[] ReadAsBytes(string path)
        {
            // The length is read from FileInfo before the file is opened, and exactly that many
            // bytes are requested. A missing file throws FileNotFoundException at this point.
            long size = GetFileSize(path);
            using (BinaryReader reader = new BinaryReader(ReadFile(path)))
            {
                return reader.ReadBytes((int)size);
            }
        }

        public void WriteAsBytes(string path, byte[] bytes)
        {
            using (BinaryWriter writer = new BinaryWriter(WriteFile(path)))
            {
                writer.Write(bytes);
            }
        }

        public string ReadAsString(string path)
        {
            using (StreamReader reader = new StreamReader(ReadFile(path)))
            {
                return reader.ReadToEnd();
            }
        }

        public void WriteAsString(string path, string data)
        {
            // A StreamWriter given no encoding writes UTF-8 without a byte-order mark, and the
            // StreamReader in ReadAsString reads that back as UTF-8.
            using (StreamWriter writer = new StreamWriter(WriteFile(path)))
            {
                writer.Write(data);
            }
        }

        public bool Exists(string path)
        {
            return File.Exists(PlatformPath(path));
        }

        public long GetFileSize(string path)
        {
            FileInfo info = new FileInfo(PlatformPath(path));
            return info.Length;
        }

        /// <summary>
        /// Paths are written with '\'; this turns them into the platform's separator.
        /// </summary>
        public static string PlatformPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
