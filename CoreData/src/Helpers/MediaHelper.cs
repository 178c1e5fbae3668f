using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Core.Data.Helpers
{
    /// <summary>
    /// Turns GDI+ images into WPF image sources and back into pixels.
    /// </summary>
    public static class MediaHelper
    {
        /// <summary>
        /// The part of the image inside the rectangle; parts outside the image stay transparent.
        /// </summary>
        public static Bitmap Crop(Bitmap image, Rectangle area)
        {
            var result = new Bitmap(area.Width, area.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(image, new Rectangle(0, 0, area.Width, area.Height), area, GraphicsUnit.Pixel);
            }
            return result;
        }

        public static ImageSource ToImageSource(this Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var source = new BitmapImage();
                source.BeginInit();
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.StreamSource = stream;
                source.EndInit();
                source.Freeze();
                return source;
            }
        }

        public static ImageSource ToImageSource(this Icon icon)
        {
            var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }

        /// <summary>
        /// The file's picture, decoded now, for an image file; null for a file that is no image
        /// WPF can decode or can't be read.
        /// </summary>
        public static ImageSource GetPreview(string filePath)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(Path.GetFullPath(filePath));
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The image as PNG bytes; null for no image.
        /// </summary>
        public static byte[] ImageToByteArray(BitmapSource image)
        {
            if (image == null)
            {
                return null;
            }
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The colour as six hex digits, red, green and blue, e.g. "FF8000".
        /// </summary>
        public static string ToHexString(this System.Drawing.Color color)
        {
            return $"{color.R:X2}{color.G:X2}{color.B:X2}";
        }
    }
}
