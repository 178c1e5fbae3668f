using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Core.Data.Logger;
using Service.Core.Transport;

namespace Core.Common.Managers
{
    public static class ShortLinkManager
    {
        /// <summary>
        /// A shortener that answers a GET with the short link as plain text.
        /// </summary>
        private const string ShortenerAddress = "https://tinyurl.com/api-create.php?url=";

        /// <summary>
        /// The short form of the link, made through the program's HTTP settings; the link itself when
        /// that fails.
        /// </summary>
        public static async Task<string> ShortenURL(string url)
        {
            try
            {
                var request = WebRequest.CreateHttp(ShortenerAddress + Uri.EscapeDataString(url));
                request.Proxy = new HttpSettingsWrapper().Value.Proxy;
                request.Timeout = 10000;
                using (var response = await request.GetResponseAsync())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var shortUrl = (await reader.ReadToEndAsync()).Trim();
                    if (Uri.TryCreate(shortUrl, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        return shortUrl;
                    }
                    LogManager.WriteMessageToLog(nameof(ShortLinkManager), nameof(ShortenURL), "No link in the answer: " + shortUrl);
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(nameof(ShortLinkManager), nameof(ShortenURL), ex);
            }
            return url;
        }
    }
}
