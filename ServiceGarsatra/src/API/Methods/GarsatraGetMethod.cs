using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Service.Core.Transport;

namespace Service.Garsatra.API.Methods
{
    /// <summary>
    /// A GET of the account API, its query made of the request's JsonProperty members (members the
    /// attributes leave out when null stay out), sent through the program's proxy settings.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class GarsatraGetMethod
    {
        /// <summary>
        /// The method's path under the API domain, starting with "/".
        /// </summary>
        public abstract string Uri { get; }

        /// <summary>
        /// The answer once its headers are in, whatever its status; the caller reads the body and
        /// disposes it. A failed connection throws HttpRequestException.
        /// </summary>
        public Task<HttpResponseMessage> Get()
        {
            var query = JObject.FromObject(this).Properties().Select(r =>
                UrlHelper.Encode(r.Name) + "=" + UrlHelper.Encode(Convert(r.Value)));
            var handler = new HttpClientHandler { Proxy = new HttpSettingsWrapper().Value.Proxy, UseProxy = true };
            var client = new HttpClient(handler);
            return client.GetAsync(GarsatraConstants.ApiDomain + Uri + "?" + string.Join("&", query),
                HttpCompletionOption.ResponseHeadersRead);
        }

        private static string Convert(JToken value)
        {
            return value is JValue plain
                ? System.Convert.ToString(plain.Value, CultureInfo.InvariantCulture)
                : value.ToString(Formatting.None);
        }
    }
}
