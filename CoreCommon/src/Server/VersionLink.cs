namespace Core.Common.Server
{
    /// <summary>
    /// A file of a release: its version and address, or, for a hash entry, the file's MD5 hash in
    /// Url.
    /// </summary>
    public class VersionLink : VersionEntry
    {
        public string Url { get; set; }
    }
}
