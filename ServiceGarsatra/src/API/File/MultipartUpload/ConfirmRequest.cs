/*
 * Completes a multipart upload by posting its upload key with the stored access token. The
 * server's reply carries the id of the finished file.
 */
using Core.Data.Helpers;
using Newtonsoft.Json;
using Service.Core.Transport.Methods;
using Service.Garsatra.API.Methods;

namespace Service.Garsatra.API.File.MultipartUpload
{
    public sealed class ConfirmRequest : GarsatraPostMethod<ConfirmResponse>
    {
        public override string Uri
        {
            get { return "/file/multipart_upload/confirm"; }
        }

        public ConfirmRequest(string key)
        {
            Key = key;
            Token = CryptoHelper.Decrypt(Properties.Settings.Default.Token, ".ctor");
        }

        #region [ Request parameters ]

        [JsonProperty("upload_key")]
        public string Key { get; set; }

        [JsonProperty("access_token")]
        public string Token { get; set; }

        #endregion
    }

    public sealed class ConfirmResponse : Response
    {
        /// <summary>
        /// This is null when the reply has no file_id field.
        /// </summary>
        [JsonProperty("file_id")]
        public string FileId { get; set; }
    }
}
