using System.Net;
using Core.Data.Helpers;
using Service.Core.Properties;

namespace Service.Core.Transport
{
    /// <summary>
    /// The proxy the user set in the program's proxy window, or the system's proxy when none is set.
    /// It is read on every request, so a change applies at once.
    /// </summary>
    public class StandardHttpSettings : IHttpSettings
    {
        public IWebProxy Proxy
        {
            get
            {
                if (!Settings.Default.IsProxyEnabled || string.IsNullOrEmpty(Settings.Default.ProxyHost))
                {
                    return WebRequest.DefaultWebProxy;
                }

                var proxy = new WebProxy(Settings.Default.ProxyHost, Settings.Default.ProxyPort);
                if (!string.IsNullOrEmpty(Settings.Default.ProxyUserName))
                {
                    proxy.Credentials = new NetworkCredential(Settings.Default.ProxyUserName,
                        CryptoHelper.Decrypt(Settings.Default.ProxyPassword, nameof(Proxy)));
                }
                return proxy;
            }
        }
    }
}
