using System.Text;

namespace Core.Data.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// Removes emoji from a text: characters outside the basic plane in the emoji blocks
        /// (U+1F000 to U+1FAFF, with flags, skin tones and pictographs, and the tags U+E0020 to
        /// U+E007F that flag sequences use), variation selectors and zero-width joiners. Everything
        /// else stays as it was.
        /// </summary>
        public static string RemoveEmoji(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                {
                    var codePoint = char.ConvertToUtf32(c, text[i + 1]);
                    if (!(codePoint >= 0x1F000 && codePoint <= 0x1FAFF || codePoint >= 0xE0020 && codePoint <= 0xE007F))
                    {
                        result.Append(c).Append(text[i + 1]);
                    }
                    i++;
                }
                else if (!(c >= '\uFE00' && c <= '\uFE0F' || c == '\u200D'))
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// The extension without its leading dot, as plan limits name extensions: ".png" gives "png".
        /// </summary>
        public static string GetSimpleExtension(string extension)
        {
            return (extension ?? string.Empty).TrimStart('.');
        }
    }
}
