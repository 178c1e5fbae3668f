using System;
using System.Drawing;

namespace Core.Data.Helpers
{
    public static class DpiHelper
    {
        /// <summary>
        /// The screen's scale against 96 DPI on each axis, e.g. 1.5 at 144 DPI.
        /// </summary>
        public static SizeF CurrentScale
        {
            get
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return new SizeF(graphics.DpiX / 96f, graphics.DpiY / 96f);
                }
            }
        }
    }
}
