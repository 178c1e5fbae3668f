using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Service.Core.Transport
{
    /// <summary>
    /// A request to Amazon S3, signed with AWS Signature Version 4 for the account in its settings.
    /// </summary>
    public abstract class GenericAmazonRequest : GenericHttpRequest
    {
        private const string Algorithm = "AWS4-HMAC-SHA256";
        private const string ServiceName = "s3";
        private const string SignedHeaders = "host;x-amz-content-sha256;x-amz-date";

        /// <summary>
        /// The request sends a body, written by ProcessRequestStream.
        /// </summary>
        protected abstract bool DoesWriteRequest { get; }

        protected sealed override bool WritesParameters => DoesWriteRequest;

        /// <param name="isUpload">True for a request that sends a file: the body goes out as it is
        /// written instead of being buffered whole first, so the progress of the writes is that of
        /// the upload.</param>
        /// <param name="payloadHash">The lowercase hex SHA-256 of the body, the empty body's for none.</param>
        protected void SetupRequest(string address, AmazonRequestSettings settings, bool isUpload, string payloadHash,
            IHttpSettings httpSettings)
        {
            SetupRequest(address, httpSettings);
            Request.AllowWriteStreamBuffering = !isUpload;
            Sign(Request, settings, payloadHash, DateTime.UtcNow);
        }

        private static void Sign(HttpWebRequest request, AmazonRequestSettings settings, string payloadHash, DateTime now)
        {
            var amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            var date = amzDate.Substring(0, 8);
            var scope = $"{date}/{settings.Region}/{ServiceName}/aws4_request";
            request.Headers["x-amz-date"] = amzDate;
            request.Headers["x-amz-content-sha256"] = payloadHash;

            var canonicalRequest = string.Join("\n", request.Method, Encode(settings.Path, false),
                CanonicalQuery(request.RequestUri.Query), "host:" + request.RequestUri.Authority,
                "x-amz-content-sha256:" + payloadHash, "x-amz-date:" + amzDate, "", SignedHeaders, payloadHash);
            var stringToSign = string.Join("\n", Algorithm, amzDate, scope,
                ToHex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest))));

            var key = Encoding.UTF8.GetBytes("AWS4" + settings.SecretKey);
            foreach (var part in new[] { date, settings.Region, ServiceName, "aws4_request", stringToSign })
            {
                key = new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(part));
            }
            request.Headers[HttpRequestHeader.Authorization] =
                $"{Algorithm} Credential={settings.AccessKeyId}/{scope}, SignedHeaders={SignedHeaders}, Signature={ToHex(key)}";
        }

        /// <summary>
        /// The query's parameters, each name and value encoded, sorted by name, then value.
        /// </summary>
        private static string CanonicalQuery(string query)
        {
            var pairs = query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Split(new[] { '=' }, 2))
                .Select(r => new[] { Encode(Uri.UnescapeDataString(r[0]), true), Encode(r.Length > 1 ? Uri.UnescapeDataString(r[1]) : "", true) });
            return string.Join("&", pairs.OrderBy(r => r[0], StringComparer.Ordinal).ThenBy(r => r[1], StringComparer.Ordinal)
                .Select(r => r[0] + "=" + r[1]));
        }

        /// <summary>
        /// Percent-encodes every UTF-8 byte but letters, digits, "-_.~" and, in a path, "/".
        /// </summary>
        private static string Encode(string value, bool encodeSlash)
        {
            var result = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value))
            {
                var c = (char)b;
                if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || "-_.~".IndexOf(c) >= 0 || c == '/' && !encodeSlash)
                {
                    result.Append(c);
                }
                else
                {
                    result.Append('%').Append(b.ToString("X2"));
                }
            }
            return result.ToString();
        }

        internal static string ToHex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }
    }
}
