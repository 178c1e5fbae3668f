/*
 * Posts a preview picture for a file already uploaded to the account API as a multipart/form-data
 * body. Send hands the token, file id, size and picture to the base class's PostQuery and wraps
 * its outcome in a FileAddPreviewResult. TrySetupQuery turns the fields into the whole body in
 * memory, so ContentLength is its exact length and ProcessRequestStream writes it in one go.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Service.Garsatra.Properties;

namespace Service.Garsatra.Transport.MultipartUpload
{
    /// <summary>
    /// Gives an uploaded file its preview picture: a multipart/form-data POST of the access token,
    /// the file id, the picture's size and the PNG itself.
    /// </summary>
    public class FileAddPreviewRequest : QueryPostRequest
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, which makes it unlikely that the
        /// boundary appears inside the PNG bytes or a field value.
        /// </summary>
        private readonly string _boundary = "----preview" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Starts empty, so ContentLength reads 0 rather than failing if it is read before the body
        /// is built.
        /// </summary>
        private byte[] _body = new byte[0];

        protected override string ContentType => "multipart/form-data; boundary=" + _boundary;

        protected override bool WritesParameters => true;

        protected override long ContentLength => _body.Length;

        public async Task<FileAddPreviewResult> Send(FileAddPreviewRequestParams parameters)
        {
            // Arguments go in name-then-value pairs, and the token is decrypted from the settings
            // on each send.
            var isSucceded = await PostQuery(GarsatraConstants.ApiDomain + "/file/add_preview",
                "access_token", CryptoHelper.Decrypt(Settings.Default.Token, nameof(Send)),
                "file_id", parameters.FileID,
                "width", parameters.Width,
                "height", parameters.Height,
                "preview", parameters.PreviewBuffer);
            return new FileAddPreviewResult(isSucceded);
        }

        /// <summary>
        /// Each value becomes a form field; a byte array becomes a PNG file named after its field.
        /// </summary>
        protected override void TrySetupQuery(Dictionary<string, object> parParameters)
        {
            using (var body = new MemoryStream())
            {
                foreach (var parameter in parParameters)
                {
                    var bytes = parameter.Value as byte[];
                    // For "preview" with a byte array, the head reads name="preview";
                    // filename="preview.png" plus an image/png type line; other fields get the
                    // disposition line alone.
                    var head = $"--{_boundary}\r\nContent-Disposition: form-data; name=\"{parameter.Key}\"" +
                               (bytes != null ? $"; filename=\"{parameter.Key}.png\"\r\nContent-Type: image/png" : "") + "\r\n\r\n";
                    Write(body, head);
                    // Other values become invariant-culture text, so a width of 1280 is sent as
                    // "1280" whatever the user's locale; a null gives an empty field.
                    bytes = bytes ?? Encoding.UTF8.GetBytes(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture) ?? "");
                    body.Write(bytes, 0, bytes.Length);
                    Write(body, "\r\n");
                }
                // The boundary with a trailing "--" closes the multipart body.
                Write(body, $"--{_boundary}--\r\n");
                _body = body.ToArray();
            }
        }

        protected override void ProcessRequestStream(Stream requestStream)
        {
            requestStream.Write(_body, 0, _body.Length);
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
