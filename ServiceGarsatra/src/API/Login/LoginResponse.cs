/*
 * Models the login reply: an access token plus the signed-in user's profile, with feature statuses
 * and packages nested as lists. Every type here is a JSON-mapped holder with no logic.
 */
using Newtonsoft.Json;
using Service.Core.Transport.Methods;
using System.Collections.Generic;

namespace Service.Garsatra.API.Login
{
    public sealed class LoginResponse : Response
    {
        #region [. Params .]

        [JsonProperty("access_token")]
        public string Token { get; set; }

        [JsonProperty("user")]
        public UserItem User { get; set; }

        #endregion
    }

    public sealed class UserItem
    {
        [JsonProperty("photo_url")]
        public string PhotoUrl { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("default_folder_id")]
        public string DefaultFolderId { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        /// <summary>
        /// These lists are null when the reply omits the field, so callers must check before
        /// iterating.
        /// </summary>
        [JsonProperty("features")]
        public List<FeatureItem> Features { get; set; }

        [JsonProperty("mail")]
        public string Mail { get; set; }

        [JsonProperty("packages")]
        public List<PackageItem> Packages { get; set; }

        [JsonProperty("id")]
        public string Identity { get; set; }
    }

    public sealed class FeatureItem
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("id")]
        public string Identity { get; set; }
    }

    public sealed class PackageItem
    {
        [JsonProperty("id")]
        public string Identity { get; set; }

        [JsonProperty("is_expired")]
        public bool IsExpired { get; set; }

        /// <summary>
        /// Because this is an int, a reply value outside the Int32 range fails deserialization.
        /// IsExpired is read from its own field rather than computed from this value.
        /// </summary>
        [JsonProperty("expires")]
        public int Expires { get; set; }
    }
}
