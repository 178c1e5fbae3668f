// Stands in for PerMonitorDPIWindow of the NativeHelpers library (not served by any registry):
// a WPF window that tells when the DPI of its monitor changes.
using System;
using System.Windows;
using System.Windows.Media;

namespace NativeHelpers
{
    /// <summary>
    /// A window that raises DPIChanged when it moves to a monitor of another scale, or the scale of
    /// its monitor changes.
    /// </summary>
    public class PerMonitorDPIWindow : Window
    {
        public event EventHandler DPIChanged;

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            DPIChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
