/*
 * Sends a pageview hit to the analytics collect endpoint. SendQuery turns the client ID and fixed
 * host, path and title values into a form body through the base PrepareParameters, then sets up
 * and performs the POST and returns whether the reply was OK. Errors never reach the caller; they
 * become false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Core.Data.Logger;
using Core.Data.Properties;
using Core.Data.Helpers;
using Service.Core.Transport;
using Service.Core.Transport.Exceptions;

namespace Core.Common.Transport.GoogleAnalyticsRequest
{
    public class GoogleAnalyticsActivityRequest : GoogleAnalyticsBaseRequest
    {
        private const String T_PARAMETER_VALUE = "pageview";
        private const String DH_PARAMETER_NAME = "dh";
        private const String DH_PARAMETER_VALUE = "capture-app.example";
        private const String DP_PARAMETER_NAME = "dp";
        /// <summary>
        /// Built once per process from Resources.SlashSymbol followed by the executing assembly's
        /// version, so the reported path follows the build's version.
        /// </summary>
        private static readonly String _DpParameterValue = Resources.SlashSymbol + Assembly.GetExecutingAssembly().GetName().Version;
        private const String DT_PARAMETER_NAME = "dt";
        private const String DT_PARAMETER_VALUE = "windows";

        public async Task<Boolean> SendQuery(String parClientID)
        {
            try
            {
                PrepareParameters(parClientID);
                SetupRequest(ADDRESS, _HttpSettings);
                await PerformRequest();

                return _Success;
            }
            catch (TransportException)
            {
                return false;
            }
            catch (Exception parEx)
            {
                LogManager.WriteExceptionToLog(SEND_QUERY_EXCEPTION_SOURCE_NAME, parEx);
                return false;
            }
        }

        private Dictionary<String, String> FillParameters(String parClientID)
        {
            // v and t carry fixed values added as they are; every other value goes through
            // UrlHelper.Encode before the pairs are joined.
            return new Dictionary<String, String>
                   {
                       {V_PARAMETER_NAME, V_PARAMETER_VALUE},
                       {TRACKING_ID_PARAMETER_NAME, UrlHelper.Encode(TRACKING_ID)},
                       {CLIENT_ID_PARAMETER_NAME, UrlHelper.Encode(parClientID)},
                       {T_PARAMETER_NAME, T_PARAMETER_VALUE},
                       {DH_PARAMETER_NAME, UrlHelper.Encode(DH_PARAMETER_VALUE)},
                       {DP_PARAMETER_NAME, UrlHelper.Encode(_DpParameterValue)},
                       {DT_PARAMETER_NAME, UrlHelper.Encode(DT_PARAMETER_VALUE)}
                   };
        }

        private void PrepareParameters(String parClientID)
        {
            PrepareParameters(FillParameters(parClientID));
        }
    }
}
