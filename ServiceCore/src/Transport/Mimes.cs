using System.Web;

namespace Service.Core.Transport
{
    public static class Mimes
    {
        /// <summary>
        /// The media type of a file with the extension (".png" or "png"), as the .NET mapping knows
        /// it; "application/octet-stream" for one it does not know.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            return MimeMapping.GetMimeMapping("file." + (extension ?? string.Empty).TrimStart('.'));
        }
    }
}
