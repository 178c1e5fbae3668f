using System.Net;

namespace Service.Core.Transport
{
    /// <summary>
    /// How the program's requests reach the internet.
    /// </summary>
    public interface IHttpSettings
    {
        IWebProxy Proxy { get; }
    }
}
