// Stands in for Hooks.Point of the EventHook library (not served by any registry): the native POINT.
using System.Runtime.InteropServices;

namespace EventHook.Hooks
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public int x;
        public int y;
    }
}
