namespace Core.Common.Server
{
    /// <summary>
    /// The lowest .NET Framework version a release runs on.
    /// </summary>
    public class NetVersion : VersionEntry
    {
    }
}
