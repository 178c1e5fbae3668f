// Stands in for Dropbox.Api's Files.ListFolderResult: what a folder holds.
using System.Collections.Generic;

namespace Dropbox.Api.Files
{
    public sealed class ListFolderResult
    {
        internal ListFolderResult(IList<Metadata> entries)
        {
            Entries = entries;
        }

        /// <summary>
        /// The files and folders directly inside the folder.
        /// </summary>
        public IList<Metadata> Entries { get; }
    }
}
