using System.Threading.Tasks;

namespace Service.Core
{
    /// <summary>
    /// The limits of the user's plan. Until the account server tells otherwise, the free plan
    /// applies: limits on and no third-party storage.
    /// </summary>
    public static class LicenseHelper
    {
        public static bool IsBanned { get; private set; }

        public static bool IsLimitsEnabled { get; private set; } = true;

        public static bool TemporaryDisabled { get; private set; }

        public static bool StorageFtp { get; private set; }

        public static bool StorageS3 { get; private set; }

        public static bool StorageGarsatra { get; private set; } = true;

        /// <summary>
        /// The largest file in bytes.
        /// </summary>
        public static long MaxFileSize { get; private set; } = 10 * 1024 * 1024;

        /// <summary>
        /// The extensions the plan takes, or "All".
        /// </summary>
        public static string AllowedExtensions { get; private set; } = "png jpg jpeg gif bmp";

        public static int MonthlyUpload { get; private set; } = 100;

        public static int UploadsThisPeriod { get; private set; }

        public static long CurrentStorageVolume { get; private set; }

        public static long MaxStorageVolume { get; private set; } = 1024L * 1024 * 1024;

        /// <summary>
        /// Refreshes the figures of the signed-in account's plan. The account service brings the
        /// answer; until then the free plan's figures stay.
        /// </summary>
        public static Task CheckUserAsync()
        {
            return Task.CompletedTask;
        }
    }
}
