/*
 * Checks that both analytics requests reach the stub server's endpoint with the expected form
 * fields, and that a failing endpoint makes SendQuery return false instead of throwing. Each hit
 * is looked up by a fresh client id, so the tests never see each other's hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Common.Transport.GoogleAnalyticsRequest;
using Xunit;

namespace Tests
{
    public class AnalyticsTests
    {
        public AnalyticsTests()
        {
            StubServer.Use();
        }

        /// <summary>
        /// The form fields of the one hit the stub recorded for the client.
        /// </summary>
        private static Dictionary<string, string> HitOf(string clientId)
        {
            // The stub answers with one line per recorded hit; Assert.Single demands exactly one
            // for this client id, and that line is then split into URL-encoded name=value pairs.
            var hit = Assert.Single(StubServer.Control("analytics-hits?cid=" + clientId).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            return hit.Split('&').Select(field => field.Split('='))
                .ToDictionary(pair => Decode(pair[0]), pair => Decode(pair[1]));
        }

        /// <summary>
        /// Form encoding writes spaces as '+', so those become spaces before percent-decoding. The
        /// order matters: a literal plus arrives as %2B and must stay a plus.
        /// </summary>
        private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        [Fact]
        public async Task PageViewAndEventReachTheEndpointWithTheirFields()
        {
            var viewer = Guid.NewGuid().ToString();
            Assert.True(await new GoogleAnalyticsActivityRequest().SendQuery(viewer));
            Assert.Equal(new Dictionary<string, string>
            {
                { "v", "1" }, { "tid", "UA-XXXXXXXX-X" }, { "cid", viewer }, { "t", "pageview" },
                { "dh", "capture-app.example" }, { "dp", "/" + typeof(GoogleAnalyticsRequest).Assembly.GetName().Version }, { "dt", "windows" }
            }, HitOf(viewer));

            var actor = Guid.NewGuid().ToString();
            // The values hold '&', '=' and '%', so the check proves they are escaped in the form
            // and come back whole.
            Assert.True(await new GoogleAnalyticsRequest().SendQuery(actor, "Upload & share", "FTP=on", "100% done"));
            Assert.Equal(new Dictionary<string, string>
            {
                { "v", "1" }, { "tid", "UA-XXXXXXXX-X" }, { "cid", actor }, { "t", "event" },
                { "ec", "Upload & share" }, { "ea", "FTP=on" }, { "el", "100% done" }
            }, HitOf(actor));
        }

        [Fact]
        public async Task AFailingEndpointGivesFalse()
        {
            // The control makes the endpoint answer with status 500; status 0 in the finally turns
            // that off again, even when an assert fails, so later tests are not affected.
            StubServer.Control("analytics-fail?status=500", new byte[0]);
            try
            {
                Assert.False(await new GoogleAnalyticsActivityRequest().SendQuery(Guid.NewGuid().ToString()));
                Assert.False(await new GoogleAnalyticsRequest().SendQuery(Guid.NewGuid().ToString(), "c", "a", "l"));
            }
            finally
            {
                StubServer.Control("analytics-fail?status=0", new byte[0]);
            }
        }
    }
}
