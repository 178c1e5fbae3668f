using System;

namespace Core.Data.Managers
{
    /// <summary>
    /// Hands the progress of long work, such as uploads, to the program's progress display.
    /// </summary>
    public static class ProgressManager
    {
        public delegate void SetProgressDelegate(Guid key, double value);

        /// <summary>
        /// Shows the progress of the work under the key: a percentage, or null while the amount is unknown.
        /// </summary>
        public static Action<Guid, double?> ShowProgress;

        /// <summary>
        /// Hides the progress of the work under the key.
        /// </summary>
        public static Action<Guid> HideProgress;

        public static void SetProgress(Guid key, double value)
        {
            ShowProgress?.Invoke(key, value);
        }
    }
}
