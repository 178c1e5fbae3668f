namespace Service.Core
{
    /// <summary>
    /// The figures of an account's plan, as the account server gives them; see LicenseHelper for
    /// what each one means.
    /// </summary>
    public class PlanFigures
    {
        /// <summary>
        /// The free plan: limits on, the program's own storage only.
        /// </summary>
        public static PlanFigures Free => new PlanFigures
        {
            IsLimitsEnabled = true,
            StorageGarsatra = true,
            MaxFileSize = 10 * 1024 * 1024,
            AllowedExtensions = "png jpg jpeg gif bmp",
            MonthlyUpload = 100,
            MaxStorageVolume = 1024L * 1024 * 1024
        };

        public bool IsBanned { get; set; }

        public bool IsLimitsEnabled { get; set; }

        public bool TemporaryDisabled { get; set; }

        public bool StorageFtp { get; set; }

        public bool StorageS3 { get; set; }

        public bool StorageGarsatra { get; set; }

        public long MaxFileSize { get; set; }

        public string AllowedExtensions { get; set; }

        public int MonthlyUpload { get; set; }

        public int UploadsThisPeriod { get; set; }

        public long CurrentStorageVolume { get; set; }

        public long MaxStorageVolume { get; set; }
    }
}
