using System;
using System.Drawing;

namespace Core.Common.Managers
{
    public static class CommonResourceManager
    {
        /// <summary>
        /// The resource's icon shipped in this assembly, as an Icon or as a Bitmap.
        /// </summary>
        public static T GetResource<T>(CommonResource resource) where T : class
        {
            using (var stream = typeof(CommonResourceManager).Assembly.GetManifestResourceStream($"Core.Common.Resources.{resource}.ico"))
            {
                var icon = new Icon(stream);
                if (typeof(T) == typeof(Icon))
                {
                    return icon as T;
                }
                using (icon)
                {
                    if (typeof(T).IsAssignableFrom(typeof(Bitmap)))
                    {
                        return icon.ToBitmap() as T;
                    }
                }
            }
            throw new NotSupportedException($"{resource} is not available as {typeof(T).Name}.");
        }
    }
}
