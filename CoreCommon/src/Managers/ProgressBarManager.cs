using System;
using Core.Data.Managers;

namespace Core.Common.Managers
{
    /// <summary>
    /// Hands the progress bars to the program's progress display (Core.Data's ProgressManager).
    /// </summary>
    public static class ProgressBarManager
    {
        /// <summary>
        /// Shows the bar under the key: a percentage, or null while the amount is unknown.
        /// </summary>
        public static void SetProgress(Guid key, double? value)
        {
            ProgressManager.ShowProgress?.Invoke(key, value);
        }

        public static void HideProgress(Guid key)
        {
            ProgressManager.HideProgress?.Invoke(key);
        }
    }
}
