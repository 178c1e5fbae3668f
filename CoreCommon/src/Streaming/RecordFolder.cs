/*
 * Deletes video files older than seven days from a per-application Videos folder under the common
 * application data directory, logging any failure instead of throwing it.
 */
using System;
using System.IO;
using System.Security.Principal;
using Core.Data.Logger;
using Core.Data.Helpers;

namespace Core.Common.Streaming
{
    public static class RecordFolder
    {
        private const String FolderName = "Videos";

        public static void CleanRecordFolder()
        {
            try
            {
                String recordFolder = GetRecordFolder();
                LogManager.WriteMessageToLog("RecordFolder", "CleanRecordFolder", "Cleaning video record folder: " + recordFolder);
                DirectoryInfo videoDirInfo = new DirectoryInfo(recordFolder);
                // GetFiles lists only top-level files. A missing folder throws here and lands in
                // the catch. A failed Delete does too, which skips the remaining files.
                foreach (FileInfo file in videoDirInfo.GetFiles())
                {
                    // The cutoff is recomputed for each file. Example: a file created 8 days ago
                    // is deleted, and one created 6 days ago is kept.
                    if (file.CreationTimeUtc < DateTime.UtcNow.AddDays(-7))
                    {
                        file.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordFolder", "CleanRecordFolder", ex);
            }
        }

        public static String GetRecordFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyHelper.GetAppName, FolderName);
        }
    }
}
