/*
 * Holds snipping options as bit flags, so window, timer and freeze can be combined.
 */
using System;

namespace Core.Common.UI.SnippingTool
{
    [Flags]
    internal enum SnippingMode
    {
        None = 0,
        Window = 1,
        Timer = 2,
        Freeze = 4
    }
}
