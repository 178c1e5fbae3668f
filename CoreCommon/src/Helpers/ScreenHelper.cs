using System.Drawing;
using System.Windows.Forms;

namespace Core.Common.Helpers
{
    /// <summary>
    /// Screen bounds in physical pixels.
    /// </summary>
    public static class ScreenHelper
    {
        /// <summary>
        /// All screens together (the virtual screen).
        /// </summary>
        public static Rectangle GetScreenBounds()
        {
            return SystemInformation.VirtualScreen;
        }

        /// <summary>
        /// The screen that holds the point, or the nearest one.
        /// </summary>
        public static Rectangle GetScreenBoundsFromPoint(System.Windows.Point point)
        {
            return Screen.FromPoint(new Point((int)point.X, (int)point.Y)).Bounds;
        }
    }
}
