/*
 * Asks the server for a state value that starts the third-party sign-in. The request declares no
 * body fields, and the reply carries only that state.
 */
using Newtonsoft.Json;
using Service.Core.Transport.Methods;
using Service.Garsatra.API.Methods;

namespace Service.Garsatra.API.Login.Facebook
{
    public sealed class GenerateStateRequest : GarsatraPostMethod<GenerateStateResponse>
    {
       public override string Uri
        {
            get { return "/facebook_login/generate_state"; }
        }
    }

    public sealed class GenerateStateResponse : Response
    {
        [JsonProperty("state")]
        public string State { get; set; }
    }
}
