// Stands in for Dropbox.Api's file routes (DropboxClient.Files): upload and list folder.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dropbox.Api.Files
{
    public sealed class FilesRoutes
    {
        private readonly AccountFolder _account;

        internal FilesRoutes(AccountFolder account)
        {
            _account = account;
        }

        /// <summary>
        /// Stores the body at the path, making the folders on the way. With <see cref="WriteMode.Add"/>
        /// a taken name is a conflict; autorename then picks the first free "name (1).ext",
        /// "name (2).ext", ... in the same folder. Returns what was stored, under its final path.
        /// </summary>
        public async Task<FileMetadata> UploadAsync(string path, WriteMode mode, bool autorename, Stream body)
        {
            var target = _account.LocalPath(path);
            var slash = path.LastIndexOf('/');
            var name = path.Substring(slash + 1);
            if (name.Length == 0)
            {
                throw new ArgumentException($"malformed_path: \"{path}\" names no file", nameof(path));
            }

            var folder = Path.GetDirectoryName(target);
            Directory.CreateDirectory(folder);

            var stem = Path.GetFileNameWithoutExtension(name);
            var extension = Path.GetExtension(name);
            for (var i = 1; File.Exists(target) || Directory.Exists(target); i++)
            {
                if (!autorename)
                {
                    throw new IOException($"path/conflict/file: \"{path}\" is taken");
                }

                name = $"{stem} ({i}){extension}";
                target = Path.Combine(folder, name);
            }

            using (var file = new FileStream(target, FileMode.CreateNew))
            {
                await body.CopyToAsync(file);
            }

            return new FileMetadata(name, path.Substring(0, slash) + "/" + name);
        }

        /// <summary>
        /// The files and folders directly inside a folder ("" is the root); a path that holds no
        /// folder fails with a not-found path error.
        /// </summary>
        public async Task<ListFolderResult> ListFolderAsync(string path)
        {
            var folder = _account.LocalPath(path);
            if (!Directory.Exists(folder))
            {
                throw new ApiException<ListFolderError>(new ListFolderError.Path(LookupError.NotFound.Instance), $"path/not_found/: \"{path}\"");
            }

            var prefix = path.TrimEnd('/') + "/";
            var entries = Directory.GetFileSystemEntries(folder).Select(entry =>
            {
                var name = Path.GetFileName(entry);
                return Directory.Exists(entry) ? (Metadata)new FolderMetadata(name, prefix + name) : new FileMetadata(name, prefix + name);
            });
            return new ListFolderResult(entries.ToList());
        }
    }
}
