/*
 * Shared machinery for analytics hits sent as form-encoded POSTs. A subclass passes a name/value
 * dictionary to PrepareParameters, which serialises it into the UTF-8 buffer _Parameters, and then
 * calls SetupRequest and PerformRequest. The overrides supply method, content type, timeout and
 * length, write the buffer as the body, and set _Success from the response status.
 * PrepareParameters must run first, because ContentLength and ProcessRequestStream both read
 * _Parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Core.Data.Logger;
using Core.Data.Properties;
using Service.Core.Transport;
using OperationCanceledException = Core.Data.Exceptions.OperationCanceledException;

namespace Core.Common.Transport.GoogleAnalyticsRequest
{
    public abstract class GoogleAnalyticsBaseRequest : GenericHttpRequest
    {
        /// <summary>
        /// Hides the inherited ADDRESS, so subclasses passing ADDRESS to SetupRequest get this
        /// endpoint.
        /// </summary>
        protected new const String ADDRESS = "https://ssl.google-analytics.com/collect";
        protected const String TRACKING_ID = "UA-XXXXXXXX-X";
        protected const String SEND_QUERY_EXCEPTION_SOURCE_NAME = "GA.SendQuery";

        protected const String V_PARAMETER_NAME = "v";
        protected const String V_PARAMETER_VALUE = "1";
        protected const String TRACKING_ID_PARAMETER_NAME = "tid";
        protected const String CLIENT_ID_PARAMETER_NAME = "cid";
        protected const String T_PARAMETER_NAME = "t";

        protected byte[] _Parameters;
        protected Boolean _Success;
        /// <summary>
        /// Static, so one settings object is shared by every request instance.
        /// </summary>
        protected static readonly IHttpSettings _HttpSettings = new StandardHttpSettings();

        protected override String Method
        {
            get
            {
                return "POST";
            }
        }

        protected override String ContentType
        {
            get
            {
                return "application/x-www-form-urlencoded";
            }
        }

        protected override Int32 Timeout
        {
            get
            {
                return 10000;
            }
        }

        protected override Boolean WritesParameters
        {
            get
            {
                return true;
            }
        }

        protected override Int64 ContentLength
        {
            get
            {
                // This is the byte count of the UTF-8 body, not its character count, so non-ASCII
                // values still match what ProcessRequestStream writes.
                return _Parameters.Length;
            }
        }

        protected void PrepareParameters(Dictionary<String, String> parParameters)
        {
            StringBuilder _ParametersBuilder = new StringBuilder();

            // The parameters separator goes only between pairs, never before the first or after
            // the last. Two entries give key, name-value separator, value, parameters separator,
            // key, name-value separator, value.
            Boolean _isFirst = true;
            foreach (KeyValuePair<String, String> _Entry in parParameters)
            {
                if (_isFirst)
                {
                    _isFirst = false;
                }
                else
                {
                    _ParametersBuilder.Append(Resources.HttpQueryParametersSeparator);
                }

                _ParametersBuilder.Append(_Entry.Key);
                _ParametersBuilder.Append(Resources.HttpQueryParameterNameAndValueSeparator);
                _ParametersBuilder.Append(_Entry.Value);
            }

            _Parameters = Encoding.UTF8.GetBytes(_ParametersBuilder.ToString());
        }

        protected override void ProcessRequestStream(Stream requestStream)
        {
            requestStream.Write(_Parameters, 0, _Parameters.Length);
        }

        protected override void ProcessResponse(WebResponse parResponse)
        {
            HttpWebResponse _HttpWebResponse = parResponse as HttpWebResponse;
            // _Success becomes true only for status OK. A response that is not an HttpWebResponse
            // leaves the previous value, which is false on a new instance.
            if (_HttpWebResponse != null)
            {
                _Success = _HttpWebResponse.StatusCode == HttpStatusCode.OK;
            }
        }
    }
}
