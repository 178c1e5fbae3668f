/*
 * Sets up a fresh S3 account on the moto server and sends signed S3 requests through the product's
 * own transport. The constructor resets the server, creates a user, takes that user's access key
 * and attaches a policy that allows every S3 action; AccessKeyId and SecretKey are read from the
 * XML answer. Send and CreateBucket then go through Call, a GenericAmazonRequest subclass, so each
 * request is signed with those keys and must come back with 200 OK.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Service.Core.Transport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An account in moto_server, reached through the stub server as the program reaches S3. Moto
    /// checks every signature from then on: the first three actions after its reset make the account.
    /// </summary>
    public sealed class MotoAccount
    {
        private static readonly string Endpoint = Environment.GetEnvironmentVariable("MOTO_ENDPOINT") ?? "http://127.0.0.1:5000";

        public MotoAccount()
        {
            StubServer.Use();
            // The resets go out without an Authorization header, as plain text; the body 3 matches
            // the three Iam calls that follow, so the order of these calls has to stay as it is.
            Post("/moto-api/reset", "", null);
            Post("/moto-api/reset-auth", "3", null);
            Iam("CreateUser");
            var keys = Iam("CreateAccessKey");
            AccessKeyId = Between(keys, "<AccessKeyId>", "</AccessKeyId>");
            SecretKey = Between(keys, "<SecretAccessKey>", "</SecretAccessKey>");
            Iam("PutUserPolicy&PolicyName=all&PolicyDocument=" + Uri.EscapeDataString(
                "{\"Version\":\"2012-10-17\",\"Statement\":[{\"Effect\":\"Allow\",\"Action\":\"s3:*\",\"Resource\":\"*\"}]}"));
        }

        public string AccessKeyId { get; }

        public string SecretKey { get; }

        private static string Iam(string action)
        {
            // The credential and signature here are fixed values, which pass only because these
            // calls come within the allowance set by the reset.
            return Post("/", "Version=2010-05-08&UserName=tester&Action=" + action,
                "AWS4-HMAC-SHA256 Credential=setup/20200101/us-east-1/iam/aws4_request, SignedHeaders=host, Signature=0");
        }

        private static string Post(string path, string body, string authorization)
        {
            // With the proxy set to null, setup traffic goes straight to the endpoint.
            using (var client = new WebClient { Proxy = null })
            {
                client.Headers[HttpRequestHeader.ContentType] = authorization == null ? "text/plain" : "application/x-www-form-urlencoded";
                if (authorization != null) client.Headers[HttpRequestHeader.Authorization] = authorization;
                return client.UploadString(Endpoint + path, body);
            }
        }

        private static string Between(string text, string start, string end)
        {
            // Takes the text between the first start marker and the next end marker; if the start
            // marker is missing, the [1] index throws IndexOutOfRangeException.
            return text.Split(new[] { start }, StringSplitOptions.None)[1].Split(new[] { end }, StringSplitOptions.None)[0];
        }

        /// <summary>
        /// A signed request through the product's own transport, for what the program never asks.
        /// </summary>
        public async Task<byte[]> Send(string method, string host, string path, string region, byte[] body = null)
        {
            var call = new Call(method, body);
            await call.Send("https://" + host + path, new AmazonRequestSettings(AccessKeyId, SecretKey, path, region));
            return call.Answer;
        }

        public Task CreateBucket(string bucket, string region)
        {
            // us-east-1 takes no body; any other region names itself in a
            // CreateBucketConfiguration, and the host is the bucket's name within that region's S3
            // host.
            var body = region == "us-east-1" ? null : Encoding.UTF8.GetBytes(
                "<CreateBucketConfiguration><LocationConstraint>" + region + "</LocationConstraint></CreateBucketConfiguration>");
            return Send("PUT", bucket + ".s3." + region + ".amazonaws.com", "/", region, body);
        }

        private sealed class Call : GenericAmazonRequest
        {
            private readonly string _method;
            private readonly byte[] _body;

            public Call(string method, byte[] body)
            {
                _method = method;
                _body = body;
            }

            public byte[] Answer { get; private set; }

            public Task Send(string address, AmazonRequestSettings settings)
            {
                // The lowercase hex SHA-256 of the body, the payload hash that Signature Version 4
                // signs; with no body, an empty array is hashed.
                var hash = BitConverter.ToString(SHA256.Create().ComputeHash(_body ?? new byte[0])).Replace("-", "").ToLowerInvariant();
                SetupRequest(address, settings, false, hash, new StandardHttpSettings());
                return PerformRequest();
            }

            protected override string Method => _method;

            protected override int Timeout => 20000;

            /// <summary>
            /// Without a body, nothing is written and the content length is 0.
            /// </summary>
            protected override bool DoesWriteRequest => _body != null;

            protected override long ContentLength => _body?.Length ?? 0;

            protected override void ProcessRequestStream(Stream requestStream) => requestStream.Write(_body, 0, _body.Length);

            protected override void ProcessResponse(WebResponse response)
            {
                // Any status other than 200 fails the test here; the whole body is then copied
                // into Answer.
                Assert.Equal(HttpStatusCode.OK, ((HttpWebResponse)response).StatusCode);
                using (var answer = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(answer);
                    Answer = answer.ToArray();
                }
            }
        }
    }
}
