using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Core.Data.Logger;
using Microsoft.Win32;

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

        /// <summary>
        /// The MD5 hash of the file's bytes in lower-case hex.
        /// </summary>
        public static string CalculateMD5(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// A lasting identifier of this machine: the machine GUID Windows keeps, else one made from the
        /// machine name.
        /// </summary>
        public static string GetDeviceUUID()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    if (key?.GetValue("MachineGuid") is string id && id.Length > 0)
                    {
                        return id;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(nameof(CryptoHelper), nameof(GetDeviceUUID), ex);
            }
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).ToString();
            }
        }
    }
}
