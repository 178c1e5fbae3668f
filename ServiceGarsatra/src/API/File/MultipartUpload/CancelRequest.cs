/*
 * Asks the server to abandon a multipart upload identified by its upload key. The key is posted
 * with the decrypted stored access token, and the reply is read back as a result string.
 */
using Core.Data.Helpers;
using Newtonsoft.Json;
using Service.Core.Transport.Methods;
using Service.Garsatra.API.Methods;

namespace Service.Garsatra.API.File.MultipartUpload
{
    public sealed class CancelRequest : GarsatraPostMethod<CancelResponse>
    {
        public override string Uri
        {
            get { return "/file/multipart_upload/cancel/"; }
        }

        public CancelRequest(string key)
        {
            Key = key;
            // Unlike the download request, the token is decrypted on every construction and is
            // always sent.
            Token = CryptoHelper.Decrypt(Properties.Settings.Default.Token, ".ctor");
        }

        #region [ Request parameters ]

        [JsonProperty("upload_key")]
        public string Key { get; set; }

        [JsonProperty("access_token")]
        public string Token { get; set; }

        #endregion
    }

    public sealed class CancelResponse : Response
    {
        [JsonProperty("result")]
        public string ResponseResult { get; set; }
    }
}
