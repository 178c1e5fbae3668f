using System;
using System.Threading.Tasks;
using Core.Data.Logger;

namespace Service.Core
{
    /// <summary>
    /// The limits of the user's plan. Until the account server tells otherwise, the free plan
    /// applies: limits on and no third-party storage.
    /// </summary>
    public static class LicenseHelper
    {
        /// <summary>
        /// Asks the account server for the plan of the signed-in account; null when no account is
        /// signed in. The account service sets it when it starts.
        /// </summary>
        public static Func<Task<PlanFigures>> RequestPlan { get; set; }

        static LicenseHelper()
        {
            Apply(PlanFigures.Free);
        }

        public static bool IsBanned { get; private set; }

        public static bool IsLimitsEnabled { get; private set; }

        public static bool TemporaryDisabled { get; private set; }

        public static bool StorageFtp { get; private set; }

        public static bool StorageS3 { get; private set; }

        public static bool StorageGarsatra { get; private set; }

        /// <summary>
        /// The largest file in bytes.
        /// </summary>
        public static long MaxFileSize { get; private set; }

        /// <summary>
        /// The extensions the plan takes, or "All".
        /// </summary>
        public static string AllowedExtensions { get; private set; }

        public static int MonthlyUpload { get; private set; }

        public static int UploadsThisPeriod { get; private set; }

        public static long CurrentStorageVolume { get; private set; }

        public static long MaxStorageVolume { get; private set; }

        /// <summary>
        /// Refreshes the figures of the signed-in account's plan from the account server. With no
        /// account, no account service or no answer, the free plan's figures apply.
        /// </summary>
        public static async Task CheckUserAsync()
        {
            PlanFigures plan = null;
            var request = RequestPlan;
            if (request != null)
            {
                try
                {
                    plan = await request();
                }
                catch (Exception ex)
                {
                    LogManager.WriteExceptionToLog(nameof(LicenseHelper), nameof(CheckUserAsync), ex);
                }
            }
            Apply(plan ?? PlanFigures.Free);
        }

        private static void Apply(PlanFigures plan)
        {
            IsBanned = plan.IsBanned;
            IsLimitsEnabled = plan.IsLimitsEnabled;
            TemporaryDisabled = plan.TemporaryDisabled;
            StorageFtp = plan.StorageFtp;
            StorageS3 = plan.StorageS3;
            StorageGarsatra = plan.StorageGarsatra;
            MaxFileSize = plan.MaxFileSize;
            AllowedExtensions = plan.AllowedExtensions ?? string.Empty;
            MonthlyUpload = plan.MonthlyUpload;
            UploadsThisPeriod = plan.UploadsThisPeriod;
            CurrentStorageVolume = plan.CurrentStorageVolume;
            MaxStorageVolume = plan.MaxStorageVolume;
        }
    }
}
