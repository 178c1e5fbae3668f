// Stands in for Dropbox.Api's OAuth2Response: what a redirect after sign-in carries.
namespace Dropbox.Api
{
    public sealed class OAuth2Response
    {
        internal OAuth2Response(string accessToken, string state)
        {
            AccessToken = accessToken;
            State = state;
        }

        public string AccessToken { get; }

        /// <summary>
        /// The state the authorize request was sent with, or null when it had none.
        /// </summary>
        public string State { get; }
    }
}
