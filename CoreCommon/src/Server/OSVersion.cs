namespace Core.Common.Server
{
    /// <summary>
    /// A release for Windows 8 and later (Version1) and for older Windows (Version2).
    /// </summary>
    public class OSVersion
    {
        public VersionName Version1 { get; set; }

        public VersionName Version2 { get; set; }
    }
}
