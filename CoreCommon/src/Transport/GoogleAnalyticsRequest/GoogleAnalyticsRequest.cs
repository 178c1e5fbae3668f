/*
 * Sends an event hit carrying category, action and label. SendQuery fills the form body through
 * the base class's PrepareParameters, sets up and performs the POST, and returns whether the reply
 * was OK. Every failure becomes false, and only non-transport exceptions are logged.
 */
using System;
using System.Collections.Generic;
using Core.Data.Helpers;
using System.Threading.Tasks;
using Core.Data.Logger;
using Service.Core.Transport.Exceptions;

namespace Core.Common.Transport.GoogleAnalyticsRequest
{
    public class GoogleAnalyticsRequest : GoogleAnalyticsBaseRequest
    {
        private const String T_PARAMETER_VALUE = "event";
        private const String CATEGORY_PARAMETER_NAME = "ec";
        private const String ACTION_PARAMETER_NAME = "ea";
        private const String LABEL_PARAMETER_NAME = "el";

        public async Task<Boolean> SendQuery(String parClientID, String parCategory, String parAction, String parLabel)
        {
            try
            {
                PrepareParameters(parClientID, parCategory, parAction, parLabel);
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

        private Dictionary<String, String> FillParameters(String parClientID, String parCategory, String parAction, String parLabel)
        {
            // This has the same shape as the pageview body, except that t is "event" and ec, ea
            // and el replace the host, path and title keys. All three caller values go through
            // UrlHelper.Encode.
            return new Dictionary<String, String>
                    {
                        {V_PARAMETER_NAME, V_PARAMETER_VALUE},
                        {TRACKING_ID_PARAMETER_NAME, UrlHelper.Encode(TRACKING_ID)},
                        {CLIENT_ID_PARAMETER_NAME, UrlHelper.Encode(parClientID)},
                        {T_PARAMETER_NAME, T_PARAMETER_VALUE},
                        {CATEGORY_PARAMETER_NAME, UrlHelper.Encode(parCategory)},
                        {ACTION_PARAMETER_NAME, UrlHelper.Encode(parAction)},
                        {LABEL_PARAMETER_NAME, UrlHelper.Encode(parLabel)}
                    };
        }

        private void PrepareParameters(String parClientID, String parCategory, String parAction, String parLabel)
        {
            PrepareParameters(FillParameters(parClientID, parCategory, parAction, parLabel));
        }
    }
}
