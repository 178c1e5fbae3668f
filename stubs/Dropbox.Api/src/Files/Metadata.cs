// Stands in for Dropbox.Api's Files.Metadata: one file or folder of the account.
namespace Dropbox.Api.Files
{
    public abstract class Metadata
    {
        internal Metadata(string name, string pathDisplay)
        {
            Name = name;
            PathDisplay = pathDisplay;
        }

        /// <summary>
        /// The last part of the path.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The whole path, starting with "/".
        /// </summary>
        public string PathDisplay { get; }

        /// <summary>
        /// This entry as a folder; null for a file.
        /// </summary>
        public FolderMetadata AsFolder => this as FolderMetadata;
    }
}
