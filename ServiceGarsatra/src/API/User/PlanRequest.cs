using Core.Data.Helpers;
using Newtonsoft.Json;
using Service.Core;
using Service.Core.Transport.Methods;
using Service.Garsatra.API.Methods;
using Service.Garsatra.Properties;

namespace Service.Garsatra.API.User
{
    /// <summary>
    /// Asks for the plan of the signed-in account and what of it the account has used.
    /// </summary>
    public sealed class PlanRequest : GarsatraPostMethod<PlanResponse>
    {
        public override string Uri
        {
            get { return "/user/plan"; }
        }

        public PlanRequest()
        {
            Token = CryptoHelper.Decrypt(Settings.Default.Token, ".ctor");
        }

        #region [ Request parameters ]

        [JsonProperty("access_token")]
        public string Token { get; set; }

        #endregion
    }

    public sealed class PlanResponse : Response
    {
        [JsonProperty("plan")]
        public PlanFigures Plan { get; set; }
    }
}
