// Stands in for Dropbox.Api's DropboxClientConfig: the settings a client is made with.
using System.Net.Http;

namespace Dropbox.Api
{
    /// <summary>
    /// How a client talks to the service. This replacement keeps the files on this machine, so the
    /// values are held but need no network.
    /// </summary>
    public sealed class DropboxClientConfig
    {
        public DropboxClientConfig(string userAgent, int maxRetriesOnError)
        {
            UserAgent = userAgent;
            MaxRetriesOnError = maxRetriesOnError;
        }

        public string UserAgent { get; }

        public int MaxRetriesOnError { get; }

        public HttpClient HttpClient { get; set; }
    }
}
