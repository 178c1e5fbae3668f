/*
 * Requests the user's folder list by posting only the decrypted stored access token. The reply is
 * read as a FolderListResponse.
 */
using Core.Data.Helpers;
using Newtonsoft.Json;
using Service.Garsatra.API.Methods;
using Service.Garsatra.Properties;

namespace Service.Garsatra.API.Folder
{
    public class FolderListRequest : GarsatraPostMethod<FolderListResponse>
    {
        public override string Uri
        {
            get { return "/folder/list"; }
        }

        public FolderListRequest()
        {
            Token = CryptoHelper.Decrypt(Settings.Default.Token, ".ctor");
        }

        #region [ Request parameters ]

        [JsonProperty("access_token")]
        public string Token { get; set; }

        #endregion
    }
}
