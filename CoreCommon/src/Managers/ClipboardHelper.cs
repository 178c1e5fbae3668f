using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Core.Data.Logger;

namespace Core.Common.Managers
{
    /// <summary>
    /// Puts text or an image on the clipboard, on the program's main thread; false when that fails.
    /// </summary>
    public static class ClipboardHelper
    {
        public static bool SetText(string text)
        {
            return Run(nameof(SetText), () => Clipboard.SetText(text));
        }

        /// <summary>
        /// Copies the picture in the image file.
        /// </summary>
        public static bool SetImage(string filePath)
        {
            return Run(nameof(SetImage), () =>
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(filePath);
                image.EndInit();
                Clipboard.SetImage(image);
            });
        }

        private static bool Run(string method, Action action)
        {
            try
            {
                var dispatcher = Application.Current?.Dispatcher;
                if (dispatcher == null || dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    dispatcher.Invoke(action);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(nameof(ClipboardHelper), method, ex);
                return false;
            }
        }
    }
}
