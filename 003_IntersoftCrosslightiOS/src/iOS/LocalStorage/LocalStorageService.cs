using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Foundation;
using Intersoft.Crosslight.Mobile;
using UIKit;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    public class LocalStorageService : IOSMobileComponentServiceBase, ILocalStorageService
    {
        /// <summary>
        /// Reads whole file data asynchronously.
        /// </summary>
        /// <param name="fileName">The file name to reads</param>
        /// <param name="folderKind">The folder kind of the file to read</param>
        /// <returns>The file content in bytes</returns>
        public async Task<byte[]> ReadFileAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.PrivateData)
        {
            string filePath = GetFilePath(fileName, folderKind);

            byte[] data = null;

            if (IsFileExisted(fileName, folderKind))
            {
                using (FileStream sourceStream = File.OpenRead(filePath))
                {
                    data = new byte[sourceStream.Length];
                    await sourceStream.ReadAsync(data, 0, (int)sourceStream.Length);
                }

                return data;
            }

            throw new FileNotFoundException("The specified file '" + filePath + "' cannot be found.");
        }
        /// <summary>
        /// Reads whole file data and convert it into text.
        /// </summary>
        /// <param name="fileName">The file name to reads</param>
        /// <param name="folderKind">The folder kind of the file to read</param>
        /// <returns>The file content in text</returns>
        public async Task<string> ReadTextFileAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.PrivateData)
        {
            byte[] data = await ReadFileAsync(fileName, folderKind);

            return Encoding.UTF8.GetString(data);
        }
        /// <summary>
        /// Writes whole data to a file asynchronously.
        /// </summary>
        /// <param name="data">The data to write</param>
        /// <param name="fileName">The file name to write</param>
        /// <param name="folderKind">The folder kind to write</param>
        /// <param name="writeMode">The file write mode: via modifying, append or overwite</param>
        /// <returns>True if succeeded or false otherwise</returns>
        public async Task<bool> WriteFileAsync(byte[] data, string fileName, LocalFolderKind folderKind = LocalFolderKind.PrivateData,
            FileWriteMode writeMode = FileWriteMode.Overwrite)
        {
            string folderPath = GetFolderPath(folderKind);

            string filePath = Path.Combine(folderPath, fileName);

            if (IsFileExisted(fileName, folderKind))
            {
                FileMode fileMode = FileMode.Truncate;

                if (writeMode == FileWriteMode.Append)
                    fileMode = FileMode.Append;

                try
                {
                    using (FileStream stream = new FileStream(filePath, fileMode))
                    {
                        await stream.WriteAsync(data, 0, data.Length);
                        await stream.FlushAsync();
                    }

                    Logger.Debug(this, "File written {0}", filePath);
                    
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error(this, "Failed to write file " + filePath, ex);
                }

                return false;
            }

            try
            {
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);

                using (FileStream outStream = File.Create(filePath))
                {
                    await outStream.WriteAsync(data, 0, data.Length);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Writes text data to a file asynchronously.
        /// </summary>
        /// <param name="data">The text data to write</param>
        /// <param name="fileName">The file name to write</param>
        /// <param name="folderKind">The folder kind to write</param>
        /// <param name="writeMode">The file write mode: via modifying, append or overwite</param>
        /// <returns>True if succeeded or false otherwise</returns>
        public async Task<bool> WriteTextFileAsync(string data, string fileName, LocalFolderKind folderKind = LocalFolderKind.PrivateData,
            FileWriteMode writeMode = FileWriteMode.Overwrite)
        {
            return await WriteFileAsync(Encoding.UTF8.GetBytes(data), fileName, folderKind, writeMode);
        }
        /// <summary>
        /// Deletes the specified file asynchronously.
        /// </summary>
        /// <param name="fileName">The file name to delete</param>
        /// <param name="folderKind">The folder kind of the file to delete</param>
        /// <returns>True if succeeded or false otherwise</returns>
        public Task<bool> DeleteFileAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.PrivateData)
        {
            string filePath = GetFilePath(fileName, folderKind);

            if (IsFileExisted(fileName, folderKind))
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        File.Delete(filePath);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                });

            throw new FileNotFoundException("The specified file '" + filePath + "' cannot be found.");
        }
        /// <summary>
        /// Reports whether the specified file is existed in local storage or not.
        /// </summary>
        /// <param name="fileName">The file name to query</param>
        /// <param name="folderKind">The folder kind to search</param>
        public bool IsFileExisted(string fileName, LocalFolderKind folderKind = LocalFolderKind.PrivateData)
        {
            string path = GetFilePath(fileName, folderKind);
            return File.Exists(path);
        }
        /// <summary>
        /// Gets the folder path of the folder kind.
        /// </summary>
        public string GetFolderPath(LocalFolderKind folderKind)
        {
            string personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            string folderPath = personalPath.Substring(0, personalPath.LastIndexOf("/"));
            string libraryPath = Path.Combine(folderPath, "Library");

            if (folderKind == LocalFolderKind.PrivateData)
                return personalPath;

            if (folderKind == LocalFolderKind.PublicData)
                return Path.Combine(libraryPath, "Data");

            if (folderKind == LocalFolderKind.Downloads)
                return Path.Combine(libraryPath, "Downloads");

            if (folderKind == LocalFolderKind.Cache)
                return Path.Combine(libraryPath, "Cache");

            if (folderKind == LocalFolderKind.Temp)
                return Path.Combine(folderPath, "tmp");

            if (folderKind == LocalFolderKind.External)
                return string.Empty;

            throw new NotSupportedException("Unsupported folder kind '" + folderKind.ToString() + "'");
        }
        /// <summary>
        /// Gets the full file path name from the specified parameters.
        /// </summary>
        public string GetFilePath(string fileName, LocalFolderKind folderKind)
        {
            return Path.Combine(GetFolderPath(folderKind), fileName);
        }
        /// <summary>
        /// Gets all information of the file.
        /// </summary>
        public Task<LocalFileInfo> GetFileInfoAsync(string fileName, LocalFolderKind folderKind = LocalFolderKind.PrivateData)
        {
            return Task.Factory.StartNew(() =>
            {
                string file = GetFilePath(fileName, folderKind);
                return GetFileInfo(file, folderKind);
            });
        }
        /// <summary>
        /// Gets all files' informations in the folder.
        /// </summary>
        public Task<List<LocalFileInfo>> GetFilesAsync(string searchPattern, LocalFolderKind folderKind = LocalFolderKind.PrivateData)
        {
            return Task.Factory.StartNew(() =>
            {
                string folderPath = GetFolderPath(folderKind);
                string[] filePaths = Directory.GetFiles(folderPath, searchPattern);
                List<LocalFileInfo> fileInfos = new List<LocalFileInfo>();
                foreach (string filePath in filePaths)
                {
                    LocalFileInfo fileInfo = GetFileInfo(filePath, folderKind);
                    if (fileInfo != null)
                        fileInfos.Add(fileInfo);
                }
                return fileInfos;
            });
        }
        /// <summary>
        /// Renames the source file onto target file name asynchronously.
        /// </summary>
        /// <param name="sourceName">The source file name</param>
        /// <param name="targetName">The new file name for the source</param>
        /// <param name="folderKind">The folder kind</param>
        /// <returns>True if succeeded, false otherwise</returns>
        public Task<bool> RenameFileAsync(string sourceName, string targetName, LocalFolderKind folderKind = LocalFolderKind.PrivateData)
        {
            if (IsFileExisted(targetName, folderKind))
                throw new InvalidOperationException("Failed to perform file rename operation. The target file "
                    + targetName + " in folder kind " + folderKind.ToString() + " is already existed.");

            return Task.Factory.StartNew(() =>
            {
                string source = GetFilePath(sourceName, folderKind);
                string target = GetFilePath(targetName, folderKind);
                try
                {
                    File.Move(source, target);
                    return true;
                }
                catch
                {
                    return false;
                }
            });
        }

        public override bool IsSupported()
        {
            return true;
        }

        private LocalFileInfo GetFileInfo(string file, LocalFolderKind folderKind)
        {
            FileInfo info = new FileInfo(file);
            if (info.Exists)
            {
                return new LocalFileInfo()
                {
                    CreationTime = info.CreationTime,
                    Extension = info.Extension,
                    FolderKind = folderKind,
                    FullName = info.FullName,
                    LastAccessTime = info.LastAccessTime,
                    LastWriteTime = info.LastWriteTime,
                    Name = info.Name,
                    Length = info.Length,
                };
            }
            return null;
        }
    }
}
