namespace Service.Core.Transport
{
    /// <summary>
    /// Gives a request the program's current HTTP settings.
    /// </summary>
    public class HttpSettingsWrapper
    {
        public IHttpSettings Value { get; } = new StandardHttpSettings();
    }
}
