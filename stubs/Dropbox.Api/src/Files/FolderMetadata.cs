// Stands in for Dropbox.Api's Files.FolderMetadata: a folder of the account.
namespace Dropbox.Api.Files
{
    public sealed class FolderMetadata : Metadata
    {
        internal FolderMetadata(string name, string pathDisplay) : base(name, pathDisplay)
        {
        }
    }
}
