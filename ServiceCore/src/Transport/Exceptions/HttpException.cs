namespace Service.Core.Transport.Exceptions
{
    /// <summary>
    /// The server answered with a status the request does not accept.
    /// </summary>
    public class HttpException : TransportException
    {
        public HttpException(string message) : base(message)
        {
        }
    }
}
