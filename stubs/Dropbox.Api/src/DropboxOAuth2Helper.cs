// Stands in for Dropbox.Api's DropboxOAuth2Helper: builds the authorize URI and reads the redirect.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Dropbox.Api
{
    public static class DropboxOAuth2Helper
    {
        private const string AuthorizeAddress = "https://www.dropbox.com/oauth2/authorize";

        /// <summary>
        /// The last URI <see cref="GetAuthorizeUri"/> built: the page a browser would have been sent to.
        /// </summary>
        internal static Uri LastAuthorizeUri { get; private set; }

        /// <summary>
        /// The service's authorize page for the app, asking for the given response type; the
        /// redirect URI and state are left out when not given.
        /// </summary>
        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri, string state)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            var query = "response_type=" + oauthResponseType.ToString().ToLowerInvariant()
                + "&client_id=" + Uri.EscapeDataString(clientId);
            if (!string.IsNullOrEmpty(redirectUri))
            {
                query += "&redirect_uri=" + Uri.EscapeDataString(redirectUri);
            }
            if (!string.IsNullOrEmpty(state))
            {
                query += "&state=" + Uri.EscapeDataString(state);
            }

            return LastAuthorizeUri = new Uri(AuthorizeAddress + "?" + query);
        }

        /// <summary>
        /// Reads the access token and state from the fragment of the URI the authorize page
        /// redirected to; a refusal or a fragment without a token is an <see cref="ArgumentException"/>.
        /// </summary>
        public static OAuth2Response ParseTokenFragment(Uri redirectedUri)
        {
            var values = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var pair in redirectedUri.Fragment.TrimStart('#').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var name = separator < 0 ? pair : pair.Substring(0, separator);
                var value = separator < 0 ? string.Empty : pair.Substring(separator + 1);
                values[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }

            if (values.TryGetValue("error", out var error))
            {
                values.TryGetValue("error_description", out var description);
                throw new ArgumentException($"The authorization was refused: {error} {description}".TrimEnd(), nameof(redirectedUri));
            }
            if (!values.TryGetValue("access_token", out var accessToken) || accessToken.Length == 0)
            {
                throw new ArgumentException("The redirect URI carries no access token.", nameof(redirectedUri));
            }

            values.TryGetValue("state", out var state);
            return new OAuth2Response(accessToken, state);
        }
    }
}
