// Part of the replacement for Dropbox.Api: where an account's files are kept on this machine.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dropbox.Api
{
    /// <summary>
    /// The local folder that holds the files of the account an access token opens: one folder per
    /// token under the folder the DROPBOX_STUB_ROOT environment variable names (by default
    /// "dropbox-stub" in the temporary folder), with the account's shared links in a file beside it.
    /// </summary>
    internal sealed class AccountFolder
    {
        public const string RootVariable = "DROPBOX_STUB_ROOT";

        private readonly string _accessToken;

        public AccountFolder(string accessToken)
        {
            _accessToken = accessToken;
        }

        /// <summary>
        /// The account's own folder, made on first use; no token opens no account.
        /// </summary>
        public string FilesFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_accessToken))
                {
                    throw new UnauthorizedAccessException("invalid_access_token: no access token was given.");
                }

                var root = Environment.GetEnvironmentVariable(RootVariable);
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Path.GetTempPath(), "dropbox-stub");
                }

                string name;
                using (var sha = SHA256.Create())
                {
                    name = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(_accessToken))).Replace("-", "").Substring(0, 16);
                }

                var folder = Path.Combine(root, name);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// The file that lists the account's shared links, one "path TAB url" a line.
        /// </summary>
        public string LinksFile => FilesFolder + ".links";

        /// <summary>
        /// The local path of a Dropbox path: "" is the account's root, anything else starts with "/".
        /// </summary>
        public string LocalPath(string path)
        {
            var segments = (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (path == null || path.Length > 0 && path[0] != '/' || segments.Any(s => s == "." || s == ".."))
            {
                throw new ArgumentException($"malformed_path: \"{path}\"", nameof(path));
            }

            return Path.Combine(new[] { FilesFolder }.Concat(segments).ToArray());
        }
    }
}
