namespace Core.Common.Server
{
    /// <summary>
    /// A release for one kind of Windows: the lowest Windows version (Version) and .NET version it
    /// runs on, the installer and the library archive with their MD5 hashes.
    /// </summary>
    public class VersionName : VersionEntry
    {
        public NetVersion NetVersion { get; set; }

        public VersionLink ExeVersion { get; set; }

        public VersionLink ExeHash { get; set; }

        public VersionLink DllVersion { get; set; }

        public VersionLink DllHash { get; set; }
    }
}
