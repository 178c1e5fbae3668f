// Stands in for Dropbox.Api's OAuthResponseType: what the authorize page hands back.
namespace Dropbox.Api
{
    public enum OAuthResponseType
    {
        /// <summary>
        /// The access token itself, in the fragment of the redirect URI.
        /// </summary>
        Token
    }
}
