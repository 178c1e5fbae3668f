/*
 * Runs one HTTP request in two calls. SetupRequest builds an HttpWebRequest from the subclass's
 * method, timeout, content type and length, and keeps it in _request; PerformRequest must come
 * after it and sends that request. ProcessRequestStream writes the body only when WritesParameters
 * holds, and ProcessResponse gets every answer that arrives, whatever its status.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Service.Core.Transport.Exceptions;

namespace Service.Core.Transport
{
    /// <summary>
    /// One HTTP request: SetupRequest prepares it, PerformRequest writes the body when the request
    /// has one and hands the answer, error statuses included, to ProcessResponse.
    /// </summary>
    public abstract class GenericHttpRequest
    {
        protected const string ADDRESS = "";

        private HttpWebRequest _request;

        /// <summary>
        /// The request SetupRequest prepared.
        /// </summary>
        protected HttpWebRequest Request => _request;

        protected abstract string Method { get; }

        protected virtual string ContentType => null;

        /// <summary>
        /// In milliseconds.
        /// </summary>
        protected abstract int Timeout { get; }

        /// <summary>
        /// Decides both whether ContentLength is set here and whether PerformRequest writes a body,
        /// so one value keeps the two in step.
        /// </summary>
        protected virtual bool WritesParameters => false;

        protected virtual long ContentLength => 0;

        protected abstract void ProcessRequestStream(Stream requestStream);

        protected abstract void ProcessResponse(WebResponse response);

        protected virtual void FillExtraRequestInformation(ref HttpWebRequest request)
        {
        }

        protected void SetupRequest(string address, IHttpSettings httpSettings)
        {
            // The cast holds for http and https addresses; other schemes make a different request
            // type and the cast throws.
            var request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = Method;
            request.Timeout = Timeout;
            request.Proxy = httpSettings.Proxy;
            if (ContentType != null)
            {
                request.ContentType = ContentType;
            }
            if (WritesParameters)
            {
                request.ContentLength = ContentLength;
            }
            // Runs after the defaults above, so a subclass can change any of them or, through ref,
            // replace the request.
            FillExtraRequestInformation(ref request);
            _request = request;
        }

        protected async Task PerformRequest()
        {
            WebResponse response;
            try
            {
                if (WritesParameters)
                {
                    using (var requestStream = await _request.GetRequestStreamAsync())
                    {
                        ProcessRequestStream(requestStream);
                    }
                }
                response = await _request.GetResponseAsync();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = ex.Response;
            }
            catch (WebException ex)
            {
                throw new TransportException(ex.Message, ex);
            }

            // The answer is disposed once ProcessResponse returns, so ProcessResponse must read
            // all it needs before then.
            using (response)
            {
                ProcessResponse(response);
            }
        }
    }
}
