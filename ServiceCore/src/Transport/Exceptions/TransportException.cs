using System;

namespace Service.Core.Transport.Exceptions
{
    /// <summary>
    /// A request could not be sent or its answer could not be used.
    /// </summary>
    public class TransportException : Exception
    {
        public TransportException(string message) : base(message)
        {
        }

        public TransportException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
