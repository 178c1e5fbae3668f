// Stands in for Dropbox.Api's Sharing.ListSharedLinksResult: the shared links of a path.
using System.Collections.Generic;

namespace Dropbox.Api.Sharing
{
    public sealed class ListSharedLinksResult
    {
        internal ListSharedLinksResult(IList<SharedLinkMetadata> links)
        {
            Links = links;
        }

        public IList<SharedLinkMetadata> Links { get; }
    }
}
