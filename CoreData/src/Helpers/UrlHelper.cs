using System;

namespace Core.Data.Helpers
{
    public static class UrlHelper
    {
        /// <summary>
        /// Percent-encodes the text for a URL query or form value; null gives an empty string.
        /// </summary>
        public static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
