// Stands in for MouseEventArgs of the EventHook library (not served by any registry).
using System;

namespace EventHook
{
    /// <summary>
    /// One mouse message and the screen point, in physical pixels, where it happened.
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        public MouseMessages Message { get; set; }

        public Hooks.Point Point { get; set; }
    }
}
