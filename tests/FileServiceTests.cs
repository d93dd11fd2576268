/*
 * Checks the game's file service against the real file system. Each test gets a fresh temporary
 * folder with a "sub" folder inside it. Files are written through backslash-joined paths and then
 * checked with System.IO using the platform's own separators. The folder and its contents are
 * deleted when xUnit disposes the test instance, and the service is taken from the shared game
 * fixture.
 */
using System;
using System.IO;
using Fensavex.Framework.Core;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class FileServiceTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly string _folder;

        public FileServiceTests(GameFixture game)
        {
            _game = game;
            // A new Guid for each test instance keeps one test's files apart from any other run;
            // "N" gives the digits without hyphens.
            _folder = Path.Combine(Path.GetTempPath(), "fensavex-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_folder, "sub"));
        }

        public void Dispose()
        {
            // A recursive delete, because the folder still holds the files the test wrote.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A path in the code's form: folders joined with '\'.
        /// </summary>
        private string CodePath(string name)
        {
            return _folder + "\\sub\\" + name;
        }

        [Fact]
        public void BytesAndStringsRoundTripThroughBackslashPaths()
        {
            IFileService files = _game.Service<IFileService>();
            Assert.True(files.Exists("data\\config.xml"));
            Assert.Contains("<configuration>", files.ReadAsString("data\\config.xml"));

            byte[] bytes = new byte[] { 0, 1, 2, 254, 255 };
            files.WriteAsBytes(CodePath("chips.bin"), bytes);
            // Checked through System.IO with Path.Combine, so the backslash path written above
            // must have landed in the same file under the platform's separators.
            Assert.True(File.Exists(Path.Combine(_folder, "sub", "chips.bin")));
            // Five bytes were written, including both ends of the byte range (0 and 255), so the
            // size is 5.
            Assert.Equal(5, files.GetFileSize(CodePath("chips.bin")));
            Assert.Equal(bytes, files.ReadAsBytes(CodePath("chips.bin")));

            // Non-ASCII characters show that text is read back with the same encoding it was
            // written with.
            files.WriteAsString(CodePath("name.txt"), "Joker ♠ Ünal");
            Assert.Equal("Joker ♠ Ünal", files.ReadAsString(CodePath("name.txt")));
        }

        [Fact]
        public void WritingReplacesTheWholeFileAndAMissingFileIsNotRead()
        {
            IFileService files = _game.Service<IFileService>();
            files.WriteAsString(CodePath("long.txt"), "a longer text");
            // A shorter text over a longer one: if the old tail were kept, the size would be 13
            // (the length of "a longer text") instead of 5.
            files.WriteAsString(CodePath("long.txt"), "short");
            Assert.Equal("short", files.ReadAsString(CodePath("long.txt")));
            Assert.Equal(5, files.GetFileSize(CodePath("long.txt")));

            Assert.False(files.Exists(CodePath("missing.bin")));
            // A missing file throws instead of giving an empty array.
            Assert.Throws<FileNotFoundException>(() => files.ReadAsBytes(CodePath("missing.bin")));
        }
    }
}
