// Stands in for Dropbox.Api's Sharing.SharedLinkMetadata: one shared link.
namespace Dropbox.Api.Sharing
{
    public sealed class SharedLinkMetadata
    {
        internal SharedLinkMetadata(string url)
        {
            Url = url;
        }

        /// <summary>
        /// The public page of the shared file: https://www.dropbox.com/s/&lt;id&gt;/&lt;name&gt;?dl=0.
        /// </summary>
        public string Url { get; }
    }
}
