using System;
using System.Net;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Tests
{
    /// <summary>
    /// Points the program's proxy setting at the stub server that tests/run starts, and makes this
    /// test process trust, besides what it trusts anyway, only certificates that chain to the
    /// stub's own CA.
    /// </summary>
    internal static class StubServer
    {
        private static readonly string Host = Environment.GetEnvironmentVariable("STUB_HOST") ?? "127.0.0.1";
        private static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("STUB_PORT") ?? "8888");

        static StubServer()
        {
            var settings = Service.Core.Properties.Settings.Default;
            settings.IsProxyEnabled = true;
            settings.ProxyHost = Host;
            settings.ProxyPort = Port;
            settings.ProxyUserName = "";

            var ca = new X509Certificate2(Environment.GetEnvironmentVariable("STUB_CA_FILE") ?? "/tmp/test-servers/stub/ca.pem");
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
                if (errors == SslPolicyErrors.None) return true;
                if (errors != SslPolicyErrors.RemoteCertificateChainErrors) return false;
                using (var own = new X509Chain())
                {
                    own.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    own.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                    own.ChainPolicy.ExtraStore.Add(ca);
                    return own.Build(new X509Certificate2(certificate))
                           && own.ChainElements[own.ChainElements.Count - 1].Certificate.Thumbprint == ca.Thumbprint;
                }
            };
        }

        /// <summary>
        /// Runs the static constructor once.
        /// </summary>
        public static void Use()
        {
        }

        /// <summary>
        /// Calls a test control endpoint of the stub server directly: a GET, or a POST of the body
        /// when one is given. Gives the answer's text.
        /// </summary>
        public static string Control(string nameAndQuery, byte[] body = null)
        {
            using (var client = new WebClient { Proxy = null })
            {
                var address = $"http://{Host}:{Port}/_control/{nameAndQuery}";
                return body == null ? client.DownloadString(address) : Encoding.UTF8.GetString(client.UploadData(address, body));
            }
        }
    }
}
