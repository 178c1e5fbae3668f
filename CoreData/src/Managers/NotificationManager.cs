using System;
using Core.Data.Logger;

namespace Core.Data.Managers
{
    /// <summary>
    /// Hands notifications to the program's notification window, or writes them to the log when the
    /// program set none.
    /// </summary>
    public static class NotificationManager
    {
        public const int DefaultTimeout = 3000;

        /// <summary>
        /// Shows a text: title, message, how long in milliseconds, and what a click on it does.
        /// </summary>
        public static Action<string, string, int, Action> SimpleTextHandler;

        /// <summary>
        /// Shows a finished upload: title, message, how long in milliseconds, and the link.
        /// </summary>
        public static Action<string, string, int, string> UploadResultHandler;

        public static void ShowSimpleText(string title, string message = null, int timeout = DefaultTimeout, Action onClick = null)
        {
            var handler = SimpleTextHandler;
            if (handler == null)
            {
                LogManager.WriteMessageToLog(nameof(NotificationManager), nameof(ShowSimpleText), Join(title, message));
                return;
            }
            WindowsManager.ExecuteInMainThread(() => handler(title, message, timeout, onClick));
        }

        public static void ShowUploadResult(string title, string message, int timeout, string url)
        {
            var handler = UploadResultHandler;
            if (handler == null)
            {
                LogManager.WriteMessageToLog(nameof(NotificationManager), nameof(ShowUploadResult), Join(title, message) + " " + url);
                return;
            }
            WindowsManager.ExecuteInMainThread(() => handler(title, message, timeout, url));
        }

        private static string Join(string title, string message)
        {
            return string.IsNullOrEmpty(message) ? title : title + ": " + message;
        }
    }
}
