using System;
using System.Runtime.InteropServices;

namespace Core.Common.Helpers
{
    public static class FileUnblocker
    {
        /// <summary>
        /// Removes the mark Windows puts on downloaded files (their Zone.Identifier stream), so the
        /// program may load them; does nothing on other systems. False when there was no mark.
        /// </summary>
        public static bool Unblock(string fileName)
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && DeleteFile(fileName + ":Zone.Identifier");
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DeleteFile(string name);
    }
}
