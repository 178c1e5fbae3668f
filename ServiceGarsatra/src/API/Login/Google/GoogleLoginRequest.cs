/*
 * Completes this provider's sign-in with the state, the authorization code, a fixed redirect
 * address and device info. It derives from GarsatraPostMethod directly rather than from
 * BaseLoginRequest, so it declares and fills device_info itself.
 */
using Newtonsoft.Json;
using Service.Garsatra.API.Methods;

namespace Service.Garsatra.API.Login.Google
{
    public class GoogleLoginRequest : GarsatraPostMethod<LoginResponse>
    {
        public override string Uri
        {
            get { return "/google_login"; }
        }

        public GoogleLoginRequest(string state, string code)
        {
            State = state;
            Code = code;
            RedirectUri = "https://app.example/";
            DeviceInfoItem = new DeviceInfoItem();
        }

        #region [ Request parameters ]

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("redirect_uri")]
        public string RedirectUri { get; set; }

        [JsonProperty("device_info")]
        public DeviceInfoItem DeviceInfoItem { get; set; }

        #endregion
    }
}
