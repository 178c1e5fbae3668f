/*
 * Signs in with email and password, posted as mail and pass beside the device info from the base
 * class. The reply is read as a LoginResponse.
 */
using Newtonsoft.Json;

namespace Service.Garsatra.API.Login.Garsatra
{
    public sealed class GarsatraLoginRequest : BaseLoginRequest
    {
        public override string Uri
        {
            get { return "/login"; }
        }

        public GarsatraLoginRequest(string email, string pass)
        {
            Email = email;
            Password = pass;
        }

        #region [ Request parameters ]

        [JsonProperty("mail")]
        public string Email { get; set; }

        [JsonProperty("pass")]
        public string Password { get; set; }

        #endregion
    }
}
