using System;
using System.IO;
using System.Security.Cryptography;
using Core.Data.Managers;

namespace Service.Core.Transport
{
    /// <summary>
    /// One file to put into a bucket: where it goes, what the request declares about its body, and
    /// the body itself, written with progress.
    /// </summary>
    public class AmazonUploadRequestSettings : AmazonRequestSettings
    {
        private const int BufferSize = 81920;

        private readonly string _filePath;
        private readonly Guid _progressKey;

        /// <summary>
        /// Raised after each block written, with the progress key and the share of the file sent
        /// so far, in percent.
        /// </summary>
        public event ProgressManager.SetProgressDelegate UploadedPercent;

        /// <param name="bucketAddress">The bucket's address without a trailing slash, as the bucket test saves it.</param>
        /// <param name="pathInBucket">The object's path in the bucket, starting with "/".</param>
        public AmazonUploadRequestSettings(string accessKeyId, string secretKey, string region, string bucketAddress,
            string pathInBucket, string filePath, Guid progressKey)
            : base(accessKeyId, secretKey, pathInBucket, region)
        {
            BucketAddress = bucketAddress;
            _filePath = filePath;
            _progressKey = progressKey;
            ContentLength = new FileInfo(filePath).Length;
            ContentType = Mimes.GetMimeType(System.IO.Path.GetExtension(filePath));
            using (var file = File.OpenRead(filePath))
            using (var sha = SHA256.Create())
            {
                PayloadHash = GenericAmazonRequest.ToHex(sha.ComputeHash(file));
            }
        }

        public string BucketAddress { get; }

        public string PathInBucket => Path;

        /// <summary>
        /// The lowercase hex SHA-256 of the file.
        /// </summary>
        public string PayloadHash { get; }

        public long ContentLength { get; }

        /// <summary>
        /// The media type the bucket serves the file with, from its extension.
        /// </summary>
        public string ContentType { get; }

        public void WriteData(Stream requestStream)
        {
            var buffer = new byte[BufferSize];
            long written = 0;
            int read;
            using (var file = File.OpenRead(_filePath))
            {
                while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
                {
                    requestStream.Write(buffer, 0, read);
                    written += read;
                    UploadedPercent?.Invoke(_progressKey, 100.0 * written / ContentLength);
                }
            }
        }
    }
}
