using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Service.Core.Transport;
using Service.Core.Transport.Methods;

namespace Service.Garsatra.API.Methods
{
    /// <summary>
    /// A call of the account API: a JSON body made of the request's JsonProperty members, posted to
    /// GarsatraConstants.ApiDomain + Uri through the program's proxy settings.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class GarsatraPostMethod<T> : GenericHttpRequest where T : Response
    {
        private byte[] _body;
        private Response _response;

        /// <summary>
        /// The method's path under the API domain, starting with "/".
        /// </summary>
        public abstract string Uri { get; }

        protected override string Method => "POST";

        protected override string ContentType => "application/json; charset=utf-8";

        protected override int Timeout => 30000;

        protected override bool WritesParameters => true;

        protected override long ContentLength => _body.Length;

        /// <summary>
        /// The answer read as T, or an ErrorResponse when the API refused the request. A failed
        /// connection throws TransportException.
        /// </summary>
        public async Task<Response> Post()
        {
            _body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
            SetupRequest(GarsatraConstants.ApiDomain + Uri, new HttpSettingsWrapper().Value);
            await PerformRequest();
            return _response;
        }

        protected override void ProcessRequestStream(Stream requestStream)
        {
            requestStream.Write(_body, 0, _body.Length);
        }

        protected override void ProcessResponse(WebResponse response)
        {
            string text;
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            var status = (int)((response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.OK);
            if (status >= 200 && status < 300)
            {
                _response = JsonConvert.DeserializeObject<T>(text);
                return;
            }

            _response = ErrorResponse.FromAnswer(status, text);
        }
    }
}
