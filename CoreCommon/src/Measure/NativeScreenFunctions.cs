/*
 * Declares the Win32 EnumDisplayMonitors call from user32.dll, along with its callback signature
 * and the rectangle struct it passes.
 */
using System;
using System.Runtime.InteropServices;

namespace Core.Common.Measure
{
    internal static class NativeScreenFunctions
    {
        /// <summary>
        /// The callback runs once for each monitor, and returning false stops the enumeration.
        /// </summary>
        public delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, 
            ref RECT lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip,
            MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
