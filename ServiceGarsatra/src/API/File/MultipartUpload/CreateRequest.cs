/*
 * Starts a multipart upload for a local file. The constructor reads the file's name, its
 * extension-based MIME type and its byte length, then adds the stored token and, optionally, a
 * target folder. The server answers with an upload URL, an upload key and headers. That key is the
 * value the confirm-part, confirm and cancel requests later send as upload_key.
 */
using Core.Data.Helpers;
using Newtonsoft.Json;
using Service.Core.Transport;
using Service.Core.Transport.Methods;
using Service.Garsatra.API.Methods;
using System.Collections.Generic;
using System.IO;

namespace Service.Garsatra.API.File.MultipartUpload
{
    public sealed class CreateRequest : GarsatraPostMethod<UploadResponse>
    {
        public override string Uri
        {
            get { return "/file/multipart_upload/create"; }
        }

        public CreateRequest(string filePath)
        {
            Title = Path.GetFileName(filePath);
            Mime = Mimes.GetMimeType(Path.GetExtension(filePath));
            // FileInfo.Length throws if the file does not exist, so the path must point to an
            // existing file when the request is built.
            Size = new FileInfo(filePath).Length;

            Token = CryptoHelper.Decrypt(Properties.Settings.Default.Token, ".ctor");
        }

        /// <summary>
        /// Without this overload FolderId stays null, and NullValueHandling.Ignore drops folder_id
        /// from the body.
        /// </summary>
        public CreateRequest(string filePath, string folderId) : this(filePath)
        {
            FolderId = folderId;
        }

        #region [ Request parameters ]

        [JsonProperty("access_token")]
        public string Token { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("mime_type")]
        public string Mime { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("folder_id", NullValueHandling = NullValueHandling.Ignore)]
        public string FolderId { get; set; }

        #endregion
    }

    public sealed class UploadResponse : Response
    {
        [JsonProperty("upload_url")]
        public string Url { get; set; }

        [JsonProperty("upload_key")]
        public string Key { get; set; }

        [JsonProperty("headers")]
        public IEnumerable<Header> Headers { get; set; }
    }

    /// <summary>
    /// It has no JsonProperty attributes, so Newtonsoft.Json matches incoming fields to Name and
    /// Value by member name, ignoring case.
    /// </summary>
    public sealed class Header
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
