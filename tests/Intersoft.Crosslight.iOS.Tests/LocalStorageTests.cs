/*
 * Exercises the local storage service against the app's sandbox folders: text and bytes are
 * written, overwritten, appended, read, listed, renamed and deleted, and then each folder kind is
 * resolved to a path. The service is fetched from the service provider after the test host
 * launches. Calls in the first test use the default Documents folder unless a folder kind is
 * passed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Intersoft.Crosslight.Mobile;
using Xunit;

namespace Intersoft.Crosslight.iOS.Tests
{
    // Local storage through IMobileService, in the container the host gives the app: the app's home, whose Documents
    // folder is the personal folder, as on the device.
    public class LocalStorageTests
    {
        private readonly ILocalStorageService storage;

        /// <summary>
        /// xUnit builds a new instance for each test, so the host is launched and the service
        /// looked up before every test. The lookup comes only after the launch.
        /// </summary>
        public LocalStorageTests()
        {
            TestHost.Launch();
            storage = ServiceProvider.GetService<IMobileService>().LocalStorage;
        }

        [Fact]
        public async Task TextAndBytesAreWrittenOverwrittenAppendedRenamedListedAndDeleted()
        {
            Assert.True(await storage.WriteTextFileAsync("héllo wörld", "note.txt"));
            Assert.Equal("héllo wörld", await storage.ReadTextFileAsync("note.txt"));
            await storage.WriteTextFileAsync("hï", "note.txt");
            // Append keeps what is already there, so after the overwrite on the line above the
            // file holds both pieces joined.
            await storage.WriteTextFileAsync(" ünd", "note.txt", writeMode: FileWriteMode.Append);
            Assert.Equal("hï ünd", await storage.ReadTextFileAsync("note.txt"));
            await storage.WriteFileAsync(new byte[] { 1, 2, 3 }, "data.bin", LocalFolderKind.Cache);
            Assert.Equal(new byte[] { 1, 2, 3 }, await storage.ReadFileAsync("data.bin", LocalFolderKind.Cache));
            await storage.WriteTextFileAsync("x", "other.txt");
            await storage.WriteTextFileAsync("y", "other.log");

            var info = await storage.GetFileInfoAsync("note.txt");
            // Length counts UTF-8 bytes, not characters: the six-character text has two letters
            // that take two bytes each, so 4 + 2×2 = 8. With no folder given, the file lands in
            // Documents.
            Assert.Equal(new object[] { "note.txt", ".txt", 8L, LocalFolderKind.Documents }, new object[] { info.Name, info.Extension, info.Length, info.FolderKind });
            // Only the two .txt files in Documents match; the .log file and the file in Cache do
            // not. The names are sorted first, so listing order plays no part in the check.
            Assert.Equal(new[] { "note.txt", "other.txt" }, (await storage.GetFilesAsync("*.txt")).Select(f => f.Name).OrderBy(n => n));

            Assert.True(await storage.RenameFileAsync("note.txt", "memo.txt"));
            Assert.False(storage.IsFileExisted("note.txt"));
            Assert.Equal("hï ünd", await storage.ReadTextFileAsync("memo.txt"));
            // Renaming onto a name that already exists throws, rather than overwriting the file or
            // returning false.
            await Assert.ThrowsAsync<InvalidOperationException>(() => storage.RenameFileAsync("memo.txt", "other.txt"));

            Assert.True(await storage.DeleteFileAsync("memo.txt"));
            Assert.False(storage.IsFileExisted("memo.txt"));
            // Once a file is gone, both reading and deleting it throw FileNotFoundException
            // instead of returning a result.
            await Assert.ThrowsAsync<FileNotFoundException>(() => storage.ReadFileAsync("memo.txt"));
            await Assert.ThrowsAsync<FileNotFoundException>(() => storage.DeleteFileAsync("memo.txt"));
        }

        [Fact]
        public void EachFolderKindHasItsPlaceInTheSandbox()
        {
            // HOME points at the app's sandbox root, and every folder kind with a path is expected
            // under it.
            var sandbox = Environment.GetEnvironmentVariable("HOME");
            Assert.Equal(Path.Combine(sandbox, "Documents"), storage.GetFolderPath(LocalFolderKind.PrivateData));
            Assert.Equal(Path.Combine(sandbox, "Library", "Data"), storage.GetFolderPath(LocalFolderKind.PublicData));
            Assert.Equal(Path.Combine(sandbox, "Library", "Downloads"), storage.GetFolderPath(LocalFolderKind.Downloads));
            Assert.Equal(Path.Combine(sandbox, "Library", "Cache"), storage.GetFolderPath(LocalFolderKind.Cache));
            Assert.Equal(Path.Combine(sandbox, "tmp"), storage.GetFolderPath(LocalFolderKind.Temp));
            // External yields an empty string rather than throwing; Custom is the only kind
            // checked here that throws.
            Assert.Equal("", storage.GetFolderPath(LocalFolderKind.External));
            Assert.Throws<NotSupportedException>(() => storage.GetFolderPath(LocalFolderKind.Custom));
        }
    }
}
