using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Core.Data.Helpers
{
    public static class ZipFileHelper
    {
        /// <summary>
        /// A new, unused path for an archive in the temporary folder.
        /// </summary>
        public static string GetZipPath()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
        }

        /// <summary>
        /// Zips every file under the folder, with paths relative to it; gives the archive's path.
        /// </summary>
        public static async Task<string> CreateZipArchiveAsync(string folder, string zipPath)
        {
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                await AddFolderAsync(archive, folder, string.Empty);
            }
            return zipPath;
        }

        /// <summary>
        /// Zips the files at the root of the archive and each folder under its own name; a missing
        /// path throws. Gives the archive's path.
        /// </summary>
        public static async Task<string> CreateZipArchiveAsync(IEnumerable<string> paths, string zipPath)
        {
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (var path in paths)
                {
                    var name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    if (File.GetAttributes(path).HasFlag(FileAttributes.Directory))
                    {
                        await AddFolderAsync(archive, path, name + "/");
                    }
                    else
                    {
                        await AddFileAsync(archive, path, name);
                    }
                }
            }
            return zipPath;
        }

        /// <summary>
        /// Unpacks the archive into the folder, creating it when missing.
        /// </summary>
        public static void Extract(string zipPath, string folder)
        {
            Directory.CreateDirectory(folder);
            ZipFile.ExtractToDirectory(zipPath, folder);
        }

        private static async Task AddFolderAsync(ZipArchive archive, string folder, string prefix)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                var relative = file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                await AddFileAsync(archive, file, prefix + relative);
            }
        }

        private static async Task AddFileAsync(ZipArchive archive, string file, string entryName)
        {
            using (var source = File.OpenRead(file))
            using (var target = archive.CreateEntry(entryName).Open())
            {
                await source.CopyToAsync(target);
            }
        }
    }
}
