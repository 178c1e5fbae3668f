// Stands in for Dropbox.Api's sharing routes (DropboxClient.Sharing): create and list shared links.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dropbox.Api.Sharing
{
    public sealed class SharingRoutes
    {
        private static readonly object Locker = new object();

        private readonly AccountFolder _account;

        internal SharingRoutes(AccountFolder account)
        {
            _account = account;
        }

        /// <summary>
        /// Makes the one public link of a stored file or folder; a path that has one already fails
        /// with <see cref="CreateSharedLinkWithSettingsError.SharedLinkAlreadyExists"/>.
        /// </summary>
        public async Task<SharedLinkMetadata> CreateSharedLinkWithSettingsAsync(string path)
        {
            var local = _account.LocalPath(path);
            if (!File.Exists(local) && !Directory.Exists(local))
            {
                throw new FileNotFoundException($"path/not_found/: \"{path}\"", path);
            }

            lock (Locker)
            {
                if (ReadLinks(path).Any())
                {
                    throw new ApiException<CreateSharedLinkWithSettingsError>(
                        CreateSharedLinkWithSettingsError.SharedLinkAlreadyExists.Instance, $"shared_link_already_exists: \"{path}\"");
                }

                var id = Guid.NewGuid().ToString("N").Substring(0, 15);
                var url = $"https://www.dropbox.com/s/{id}/{Uri.EscapeDataString(Path.GetFileName(local))}?dl=0";
                File.AppendAllText(_account.LinksFile, path + "\t" + url + "\n");
                return new SharedLinkMetadata(url);
            }
        }

        /// <summary>
        /// The shared links made for the path.
        /// </summary>
        public async Task<ListSharedLinksResult> ListSharedLinksAsync(string path)
        {
            lock (Locker)
            {
                return new ListSharedLinksResult(ReadLinks(path).Select(url => new SharedLinkMetadata(url)).ToList());
            }
        }

        private string[] ReadLinks(string path)
        {
            var linksFile = _account.LinksFile;
            return File.Exists(linksFile)
                ? File.ReadAllLines(linksFile).Select(line => line.Split('\t')).Where(r => r[0] == path).Select(r => r[1]).ToArray()
                : new string[0];
        }
    }
}
