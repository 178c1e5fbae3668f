// Stands in for Dropbox.Api's Files.ListFolderError: why a folder could not be listed.
namespace Dropbox.Api.Files
{
    public abstract class ListFolderError
    {
        private ListFolderError()
        {
        }

        /// <summary>
        /// The folder's path is the fault; null for any other error.
        /// </summary>
        public Path AsPath => this as Path;

        /// <summary>
        /// The path could not be looked up, for the reason in <see cref="Value"/>.
        /// </summary>
        public sealed class Path : ListFolderError
        {
            public Path(LookupError value)
            {
                Value = value;
            }

            public LookupError Value { get; }
        }
    }
}
