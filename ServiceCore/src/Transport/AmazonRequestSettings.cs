namespace Service.Core.Transport
{
    /// <summary>
    /// The account and resource one Amazon S3 request is signed for.
    /// </summary>
    public class AmazonRequestSettings
    {
        public AmazonRequestSettings(string accessKeyId, string secretKey, string path, string region)
        {
            AccessKeyId = accessKeyId;
            SecretKey = secretKey;
            Path = path;
            Region = region;
        }

        public string AccessKeyId { get; }

        public string SecretKey { get; }

        /// <summary>
        /// The path the request names on its host, not URI-encoded: "/" for the host itself, else
        /// "/folder/file". The signature covers it.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The region's system name, such as "us-east-1".
        /// </summary>
        public string Region { get; }
    }
}
