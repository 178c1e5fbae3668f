// Stands in for Dropbox.Api's DropboxClient: a signed-in client with its file and sharing routes.
using System;
using Dropbox.Api.Files;
using Dropbox.Api.Sharing;

namespace Dropbox.Api
{
    /// <summary>
    /// A client for the account an access token opens. The account's files are kept in a local
    /// folder (see <see cref="AccountFolder"/>).
    /// </summary>
    public sealed class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken, DropboxClientConfig config)
        {
            var account = new AccountFolder(oauth2AccessToken);
            Files = new FilesRoutes(account);
            Sharing = new SharingRoutes(account);
        }

        public FilesRoutes Files { get; }

        public SharingRoutes Sharing { get; }

        /// <summary>
        /// Nothing stays open between calls, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
