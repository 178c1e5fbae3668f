using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Service.Core.Transport;

namespace Service.Garsatra.Transport
{
    /// <summary>
    /// A POST whose body a subclass makes from named values (TrySetupQuery) and whose answer counts
    /// by its status alone.
    /// </summary>
    public abstract class QueryPostRequest : GenericHttpRequest
    {
        protected override string Method => "POST";

        protected override int Timeout => 30000;

        /// <summary>
        /// The last answer had a success status (2xx).
        /// </summary>
        protected bool IsSucceeded { get; private set; }

        /// <summary>
        /// Makes the body from the values given in name, value pairs.
        /// </summary>
        protected virtual void TrySetupQuery(params object[] parParameters)
        {
            var parameters = new Dictionary<string, object>();
            for (var i = 0; i + 1 < parParameters.Length; i += 2)
            {
                parameters[Convert.ToString(parParameters[i])] = parParameters[i + 1];
            }
            TrySetupQuery(parameters);
        }

        /// <summary>
        /// Makes the body from the named values.
        /// </summary>
        protected abstract void TrySetupQuery(Dictionary<string, object> parParameters);

        /// <summary>
        /// Posts the values, in name, value pairs, to the address through the program's proxy
        /// settings; true when the answer has a success status.
        /// </summary>
        protected async Task<bool> PostQuery(string address, params object[] parParameters)
        {
            TrySetupQuery(parParameters);
            SetupRequest(address, new HttpSettingsWrapper().Value);
            await PerformRequest();
            return IsSucceeded;
        }

        protected override void ProcessResponse(WebResponse response)
        {
            var status = (int)((response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.OK);
            IsSucceeded = status >= 200 && status < 300;
        }
    }
}
