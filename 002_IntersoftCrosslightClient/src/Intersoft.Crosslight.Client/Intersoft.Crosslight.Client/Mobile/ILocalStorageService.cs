/*
 * Reads, writes, deletes, renames, lists and inspects local files, mostly asynchronously, with
 * files located by a LocalFolderKind. Most methods default the folder to Documents, and writes
 * default to Overwrite. Write, delete and rename report success as Task<bool>.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Intersoft.Crosslight.Mobile
{
    public interface ILocalStorageService : IMobileComponentService
    {
        Task<byte[]> ReadFileAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.Documents);

        Task<string> ReadTextFileAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.Documents);

        /// <summary>
        /// The data comes before fileName here, unlike the read methods, where fileName comes
        /// first.
        /// </summary>
        Task<bool> WriteFileAsync(byte[] data, string fileName, LocalFolderKind folderKind = LocalFolderKind.Documents, FileWriteMode writeMode = FileWriteMode.Overwrite);

        Task<bool> WriteTextFileAsync(string data, string fileName, LocalFolderKind folderKind = LocalFolderKind.Documents, FileWriteMode writeMode = FileWriteMode.Overwrite);

        Task<bool> DeleteFileAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.Documents);

        /// <summary>
        /// Synchronous, unlike the file operations around it.
        /// </summary>
        bool IsFileExisted(string fileName, LocalFolderKind folderKind = LocalFolderKind.Documents);

        /// <summary>
        /// GetFolderPath and GetFilePath take the folder kind with no default, so callers must name
        /// it.
        /// </summary>
        string GetFolderPath(LocalFolderKind folderKind);

        string GetFilePath(string fileName, LocalFolderKind folderKind);

        Task<LocalFileInfo> GetFileInfoAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.Documents);

        Task<List<LocalFileInfo>> GetFilesAsync(string searchPattern, LocalFolderKind folderKind = LocalFolderKind.Documents);

        Task<bool> RenameFileAsync(string sourceName, string targetName, LocalFolderKind folderKind = LocalFolderKind.Documents);
   }
}
