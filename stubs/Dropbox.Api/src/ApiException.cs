// Stands in for Dropbox.Api's ApiException<T>: an error the service answered a route with.
using System;

namespace Dropbox.Api
{
    /// <summary>
    /// A route failed with one of its own errors, given in <see cref="ErrorResponse"/>.
    /// </summary>
    public sealed class ApiException<TError> : Exception
    {
        internal ApiException(TError errorResponse, string message) : base(message)
        {
            ErrorResponse = errorResponse;
        }

        public TError ErrorResponse { get; }
    }
}
