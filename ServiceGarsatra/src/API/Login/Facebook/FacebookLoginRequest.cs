/*
 * Completes a third-party sign-in by posting the state and authorization code, a fixed redirect
 * address, and the device info set by the base class. The reply is a LoginResponse.
 */
using Newtonsoft.Json;

namespace Service.Garsatra.API.Login.Facebook
{
    public class FacebookLoginRequest : BaseLoginRequest
    {
        public override string Uri
        {
            get { return "/facebook_login"; }
        }

        public FacebookLoginRequest(string state, string code)
        {
            State = state;
            Code = code;
            RedirectUri = "https://app.example/functions/auth/app.php";
        }

        #region [ Request parameters ]

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("redirect_uri")]
        public string RedirectUri { get; set; }

        #endregion
    }
}
