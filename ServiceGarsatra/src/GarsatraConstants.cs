/*
 * Holds the service's domain URLs and builds the Facebook and Google OAuth login URLs as composite
 * format strings. Their last query parameter is a literal "{0}" that a caller later fills with a
 * state value through string.Format. The Facebook URL redirects to the service's own auth script.
 * The Google URL redirects to a dedicated login path and asks for offline access.
 */
namespace Service.Garsatra
{
    public static class GarsatraConstants
    {
        private const string ApiSubDomen = "api";
        public const string BaseDomain = "https://filehost.example";
        /// <summary>
        /// Joins the "api" subdomain to the host. The result is computed once, when the class is
        /// first initialized.
        /// </summary>
        public static readonly string ApiDomain = $"https://{ApiSubDomen}.filehost.example";
        public const string GarsatraAuthBase = BaseDomain + @"/";

        public const string FacebookOAuth = @"www.facebook.com/v3.0/dialog/oauth";

        public const string FacebookAppId = "FACEBOOK_APP_ID";
        public const string FacebookAppScope = @"user_photos,email";
        public const string FacebookResponseType = @"code";

        /// <summary>
        /// Every piece except the last is interpolated and inserted as is, so those values must
        /// already be URL-safe. The state piece is verbatim and not interpolated, so "{0}" stays a
        /// placeholder.
        /// </summary>
        public static readonly string FacebookLoginRequest = $"https://{FacebookOAuth}" +
                                                             $"?client_id={FacebookAppId}" +
                                                             $"&redirect_uri={GarsatraAuthBase}functions/auth/app.php" +
                                                             $"&scope={FacebookAppScope}" +
                                                             $"&response_type={FacebookResponseType}" +
                                                             @"&state={0}";

        private const string GoogleRedirectUri = @"https://dev.filehost.example/login/google";
        private const string GoogleOAuth = @"accounts.google.com/o/oauth2/auth";

        private const string GoogleClientId =
            "GOOGLE_CLIENT_ID";

        /// <summary>
        /// The two scope URLs are already joined with an encoded space (%20), because the scope is
        /// inserted into the query without further encoding.
        /// </summary>
        private const string GoogleScope =
            @"https://www.googleapis.com/auth/userinfo.profile%20https://www.googleapis.com/auth/userinfo.email";
        private const string GoogleResponseType = @"code";
        private const string GoogleAccessType = @"offline";

        public static readonly string GoogleLoginRequest = $"https://{GoogleOAuth}" +
                                                           $"?client_id={GoogleClientId}" +
                                                           $"&redirect_uri={GoogleRedirectUri}" +
                                                           $"&scope={GoogleScope}" +
                                                           $"&response_type={GoogleResponseType}" +
                                                           $"&access_type={GoogleAccessType}" +
                                                           @"&state={0}";
    }
}
