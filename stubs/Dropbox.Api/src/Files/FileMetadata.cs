// Stands in for Dropbox.Api's Files.FileMetadata: a file of the account.
namespace Dropbox.Api.Files
{
    public sealed class FileMetadata : Metadata
    {
        internal FileMetadata(string name, string pathDisplay) : base(name, pathDisplay)
        {
        }
    }
}
