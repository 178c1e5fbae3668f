/*
 * Downloads a file by id with a GET request and decodes the body as a WPF bitmap. The constructor
 * fills the query parameters that the base GET method sends. GetSource sends the request, refuses
 * oversized bodies with a notification, and turns a successful body into an in-memory image.
 */
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Core.Common.Language;
using Core.Data.Helpers;
using Newtonsoft.Json;
using Service.Garsatra.API.Methods;
using System.IO;
using System.Net.Http;
using Core.Data.Managers;

namespace Service.Garsatra.API.File
{
    public class FileDownloadRequest : GarsatraGetMethod
    {
        public override string Uri
        {
            get { return "/file/download"; }
        }

        public FileDownloadRequest(string fileId)
        {
            // The token is sent only when the uploader reports it can upload. Otherwise it stays
            // null, and NullValueHandling.Ignore leaves access_token out of the request.
            Token = GarsatraUploader.Instance.IsAbleToUpload ? CryptoHelper.Decrypt(Properties.Settings.Default.Token, ".ctor") : null;

            Identity = fileId;
        }

        /// <summary>
        /// Returns null for an oversized or unsuccessful response. The declared length is checked
        /// first, so a 60,000,000-byte body is refused even with a success status. A missing
        /// Content-Length is null, and null &gt; 50000000 is false, so that response passes.
        /// </summary>
        public async Task<BitmapSource> GetSource()
        {
            BitmapSource bitmap = null;

            using (HttpResponseMessage response = await Get())
            {
                if (response.Content.Headers.ContentLength > 50000000)
                {
                    NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_FailResnapFileSize, null,
                        3000, null);

                    return null;
                }

                if (response.IsSuccessStatusCode)
                {
                    using (var stream = new MemoryStream())
                    {
                        await response.Content.CopyToAsync(stream);

                        // CopyToAsync leaves the position at the end, so without rewinding the
                        // decoder would see no data.
                        stream.Seek(0, SeekOrigin.Begin);

                        // OnLoad decodes the whole image now, so the bitmap stays usable after the
                        // using block disposes the stream.
                        bitmap = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    }
                }
            }

            return bitmap;
        }

        #region [ Request parameters ]

        [JsonProperty("access_token", NullValueHandling = NullValueHandling.Ignore)]
        public string Token { get; set; }

        [JsonProperty("id")]
        public string Identity { get; set; }

        #endregion
    }
}
