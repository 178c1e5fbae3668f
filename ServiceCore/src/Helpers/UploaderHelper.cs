using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Service.Core.Helpers
{
    public static class UploaderHelper
    {
        private static readonly char[] UnsafeCharacters = Path.GetInvalidFileNameChars().Concat("#%?&/\\").ToArray();

        /// <summary>
        /// Makes a name safe for a remote path and a link: blanks and characters that files or
        /// addresses can't hold become underscores.
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            return new string(fileName.Select(c => char.IsWhiteSpace(c) || UnsafeCharacters.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Returns the name itself when the listing doesn't hold it, else the first of "name_1.ext",
        /// "name_2.ext", ... that it doesn't hold. Listing entries may be path names ("dir/name"),
        /// as a name list of a folder gives them.
        /// </summary>
        public static string GetNewFileName(string fileName, IEnumerable<string> listing)
        {
            var existingNames = new HashSet<string>((listing ?? Enumerable.Empty<string>()).Select(r => r.Split('/').Last()));
            if (!existingNames.Contains(fileName))
            {
                return fileName;
            }

            var name = Path.GetFileNameWithoutExtension(fileName);
            var extension = Path.GetExtension(fileName);
            for (var i = 1; ; i++)
            {
                var newName = $"{name}_{i}{extension}";
                if (!existingNames.Contains(newName))
                {
                    return newName;
                }
            }
        }

        /// <summary>
        /// The link to a file under the service's base address.
        /// </summary>
        public static string FormatBaseUrl(string baseUrl, string fileName)
        {
            return (baseUrl ?? string.Empty).TrimEnd('/') + "/" + Uri.EscapeDataString(fileName);
        }
    }
}
