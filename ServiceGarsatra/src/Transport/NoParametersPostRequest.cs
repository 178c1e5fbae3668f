/*
 * A QueryPostRequest for POSTs without parameters. Both setup overrides ignore whatever they
 * receive, and nothing is written to the request stream. ContentLength stays 0 and
 * WritesParameters stays false, while the form-urlencoded content type is still declared.
 */
using System.Collections.Generic;
using System.IO;

namespace Service.Garsatra.Transport
{
    public class NoParametersPostRequest : QueryPostRequest
    {
        protected override long ContentLength { get; }

        protected override bool WritesParameters { get; }

        protected override string ContentType { get; } = @"application/x-www-form-urlencoded";

        protected override void TrySetupQuery(params object[] parParameters)
        {
        }

        protected override void TrySetupQuery(Dictionary<string, object> parParameters)
        {
        }

        protected override void ProcessRequestStream(Stream requestStream)
        {
        }
    }
}
