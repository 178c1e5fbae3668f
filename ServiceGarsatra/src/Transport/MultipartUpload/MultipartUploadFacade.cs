using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Data.Managers;
using Service.Core.Transport;
using Service.Core.Transport.Methods;
using Service.Garsatra.API.File.MultipartUpload;
using Service.Garsatra.API.Methods;

namespace Service.Garsatra.Transport.MultipartUpload
{
    /// <summary>
    /// Uploads a file to the account in parts: create opens the upload, each part goes to the
    /// upload_url the API gave with its headers and is confirmed with the etag the storage returned,
    /// and confirm makes the file.
    /// </summary>
    public class MultipartUploadFacade
    {
        /// <summary>
        /// The size of every part but the last: 5 MiB, the smallest part multipart storage takes.
        /// </summary>
        private const int PartSize = 5 * 1024 * 1024;

        private static CancellationTokenSource _current = new CancellationTokenSource();

        private readonly Guid _progressKey;

        public MultipartUploadFacade(Guid progressKey)
        {
            _progressKey = progressKey;
        }

        /// <summary>
        /// Raised as the parts go out, with the progress key and the share of the file sent, in
        /// percent.
        /// </summary>
        public event ProgressManager.SetProgressDelegate UploadPercent;

        /// <summary>
        /// Stops the upload running now: it sends the cancel request and ends in a CancelResponse.
        /// </summary>
        public static void ThrowCancelException()
        {
            _current.Cancel();
        }

        /// <summary>
        /// The ConfirmResponse of the new file, a CancelResponse after ThrowCancelException, or the
        /// ErrorResponse of the step the API refused. A null folder uploads to the account's default
        /// folder.
        /// </summary>
        public async Task<Response> Upload(string filePath, string folderId)
        {
            var cancel = new CancellationTokenSource();
            _current = cancel;
            var answer = await new CreateRequest(filePath, folderId).Post();
            var upload = answer as UploadResponse;
            if (upload == null)
            {
                return answer;
            }

            var key = upload.Key;
            try
            {
                using (var file = File.OpenRead(filePath))
                {
                    var buffer = new byte[PartSize];
                    long sent = 0;
                    int length;
                    while ((length = ReadPart(file, buffer)) > 0)
                    {
                        cancel.Token.ThrowIfCancellationRequested();
                        var part = new PartRequest(buffer, length, r => UploadPercent?.Invoke(_progressKey, 100.0 * (sent + r) / file.Length));
                        answer = await part.Send(upload, cancel.Token);
                        if (answer == null)
                        {
                            answer = await new ConfirmPartRequest(key, part.Etag).Post();
                        }
                        upload = answer as UploadResponse;
                        if (upload == null)
                        {
                            return answer;
                        }
                        sent += length;
                    }
                }
                cancel.Token.ThrowIfCancellationRequested();
                return await new ConfirmRequest(key).Post();
            }
            catch (Exception) when (cancel.IsCancellationRequested)
            {
                return await new CancelRequest(key).Post() as CancelResponse ?? new CancelResponse();
            }
        }

        private static int ReadPart(Stream file, byte[] buffer)
        {
            var length = 0;
            int read;
            while (length < buffer.Length && (read = file.Read(buffer, length, buffer.Length - length)) > 0)
            {
                length += read;
            }
            return length;
        }

        /// <summary>
        /// One part PUT to the upload_url with the headers the API gave; the storage answers with the
        /// part's ETag.
        /// </summary>
        private sealed class PartRequest : GenericHttpRequest
        {
            private const int BlockSize = 81920;

            private readonly byte[] _buffer;
            private readonly int _length;
            private readonly Action<long> _written;
            private UploadResponse _upload;
            private ErrorResponse _error;

            public PartRequest(byte[] buffer, int length, Action<long> written)
            {
                _buffer = buffer;
                _length = length;
                _written = written;
            }

            public string Etag { get; private set; }

            protected override string Method => "PUT";

            protected override int Timeout => 120000;

            protected override bool WritesParameters => true;

            protected override long ContentLength => _length;

            /// <summary>
            /// Null once the storage took the part, else the storage's error.
            /// </summary>
            public async Task<Response> Send(UploadResponse upload, CancellationToken cancel)
            {
                _upload = upload;
                SetupRequest(upload.Url, new HttpSettingsWrapper().Value);
                Request.AllowWriteStreamBuffering = false;
                using (cancel.Register(Request.Abort))
                {
                    await PerformRequest();
                }
                return _error;
            }

            protected override void FillExtraRequestInformation(ref HttpWebRequest request)
            {
                foreach (var header in _upload.Headers ?? new Header[0])
                {
                    if (string.Equals(header.Name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        request.ContentType = header.Value;
                    }
                    else
                    {
                        request.Headers[header.Name] = header.Value;
                    }
                }
            }

            protected override void ProcessRequestStream(Stream requestStream)
            {
                for (var offset = 0; offset < _length; offset += BlockSize)
                {
                    var count = Math.Min(BlockSize, _length - offset);
                    requestStream.Write(_buffer, offset, count);
                    _written(offset + count);
                }
            }

            protected override void ProcessResponse(WebResponse response)
            {
                var status = (int)((response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.OK);
                Etag = response.Headers[HttpResponseHeader.ETag];
                if (status >= 200 && status < 300 && !string.IsNullOrEmpty(Etag))
                {
                    return;
                }
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    _error = ErrorResponse.FromAnswer(status, reader.ReadToEnd());
                }
            }
        }
    }
}
