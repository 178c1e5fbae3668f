using System;
using System.Security.Cryptography;
using System.Text;
using Core.Data.Logger;

namespace Core.Data.Helpers
{
    /// <summary>
    /// Protects the credentials kept in the user settings with the user's own data protection key,
    /// so no key is stored with the program.
    /// </summary>
    public static class CryptoHelper
    {
        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Gives an empty string for an empty value or one that can't be decrypted; the failure is
        /// logged under the caller's name.
        /// </summary>
        public static string Decrypt(string text, string source = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            try
            {
                var data = ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(nameof(CryptoHelper) + "." + nameof(Decrypt) + " from " + source, ex);
                return string.Empty;
            }
        }
    }
}
