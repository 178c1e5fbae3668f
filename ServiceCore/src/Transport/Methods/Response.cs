namespace Service.Core.Transport.Methods
{
    /// <summary>
    /// The base of every answer a service's API gives: a request hands back the answer it expects
    /// or the service's error, both as a Response.
    /// </summary>
    public abstract class Response
    {
    }
}
