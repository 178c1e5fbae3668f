using System;

namespace Core.Common.Helpers
{
    /// <summary>
    /// SetWindowPos flags.
    /// </summary>
    [Flags]
    public enum SWP : uint
    {
        NOSIZE = 0x0001,
        NOZORDER = 0x0004,
        NOACTIVATE = 0x0010
    }
}
