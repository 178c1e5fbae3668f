using System.Net;
using Service.Core.Transport;

namespace Core.Common.Server
{
    /// <summary>
    /// A web client that goes through the program's HTTP settings (its proxy).
    /// </summary>
    public class InternetClient : WebClient
    {
        public InternetClient()
        {
            Proxy = new HttpSettingsWrapper().Value.Proxy;
        }
    }
}
