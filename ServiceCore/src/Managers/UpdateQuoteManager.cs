using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Core.Data.Logger;
using Service.Core.Transport;

namespace Service.Core.Managers
{
    /// <summary>
    /// Asks the update server whether this client may take a version now: the server keeps a quota
    /// per version. The question is a form POST of version, current and device to "quote" beside
    /// the version list; the answer is the text "true" or "false".
    /// </summary>
    public static class UpdateQuoteManager
    {
        /// <summary>
        /// False when no update server is set or it can't be asked.
        /// </summary>
        public static async Task<bool> QuoteUpdate(string version, string current)
        {
            if (string.IsNullOrEmpty(ServiceConstants.UpdateURL) || string.IsNullOrEmpty(version))
            {
                return false;
            }
            try
            {
                var request = new QuoteRequest(version, current);
                return await request.Ask(new Uri(new Uri(ServiceConstants.UpdateURL), "quote").ToString());
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(nameof(UpdateQuoteManager), nameof(QuoteUpdate), ex);
                return false;
            }
        }

        private class QuoteRequest : GenericHttpRequest
        {
            private readonly byte[] _body;
            private bool _isAllowed;

            public QuoteRequest(string version, string current)
            {
                _body = Encoding.UTF8.GetBytes($"version={UrlHelper.Encode(version)}&current={UrlHelper.Encode(current)}&device={UrlHelper.Encode(CryptoHelper.GetDeviceUUID())}");
            }

            protected override string Method => "POST";

            protected override string ContentType => "application/x-www-form-urlencoded";

            protected override int Timeout => 10000;

            protected override bool WritesParameters => true;

            protected override long ContentLength => _body.Length;

            public async Task<bool> Ask(string address)
            {
                SetupRequest(address, new HttpSettingsWrapper().Value);
                await PerformRequest();
                return _isAllowed;
            }

            protected override void ProcessRequestStream(Stream requestStream)
            {
                requestStream.Write(_body, 0, _body.Length);
            }

            protected override void ProcessResponse(WebResponse response)
            {
                if ((response as HttpWebResponse)?.StatusCode != HttpStatusCode.OK)
                {
                    return;
                }
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    _isAllowed = bool.TryParse(reader.ReadToEnd().Trim(), out var allowed) && allowed;
                }
            }
        }
    }
}
