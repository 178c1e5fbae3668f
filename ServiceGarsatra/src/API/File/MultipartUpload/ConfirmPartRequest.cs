/*
 * Reports one uploaded part of a multipart upload. The upload key and the part's ETag are posted
 * with the stored access token. The reply is read as an UploadResponse, the same shape the create
 * step returns.
 */
using Core.Data.Helpers;
using Newtonsoft.Json;
using Service.Garsatra.API.Methods;

namespace Service.Garsatra.API.File.MultipartUpload
{
    public sealed class ConfirmPartRequest : GarsatraPostMethod<UploadResponse>
    {
        public override string Uri
        {
            get { return "/file/multipart_upload/confirm_part"; }
        }

        public ConfirmPartRequest(string key, string etag)
        {
            Key = key;
            Etag = etag;
            Token = CryptoHelper.Decrypt(Properties.Settings.Default.Token, ".ctor");
        }

        #region [ Request parameters ]

        [JsonProperty("upload_key")]
        public string Key { get; set; }

        [JsonProperty("etag")]
        public string Etag { get; set; }

        [JsonProperty("access_token")]
        public string Token { get; set; }

        #endregion
    }
}
