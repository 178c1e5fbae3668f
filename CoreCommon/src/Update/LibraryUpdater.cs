/*
 * Fetches a zip of updated libraries into the temp folder, verifies its MD5 against the published
 * value, and extracts it into a version-named folder under the common application data directory.
 * IsLibrariesToUpdate compares versions. IsLibrariesReadyToUpdate downloads and checks the archive
 * and sets the path that UpdateDll later reads. IsLibraryUpdated reports whether that version's
 * folder already exists. All of them depend on UpdateManager.ActualPath being set by an update
 * check.
 */
using System;
using System.IO;
using System.Reflection;
using Core.Common.Helpers;
using Core.Common.Server;
using Core.Data.Helpers;
using Core.Data.Logger;

namespace Core.Common.Update
{
    public class LibraryUpdater
    {
        private static string _librariesPath;

        #region Properties

        internal static bool IsLibrariesToUpdate
        {
            get
            {
                // Compares with the version of the assembly holding this code, not of the
                // executable.
                return UpdateManager.ActualPath.DllVersion.Version > Assembly.GetExecutingAssembly().GetName().Version;
            }
        }


        #endregion

        #region Methodes

        internal static bool IsLibrariesReadyToUpdate()
        {
            try
            {
                var fileName = Path.GetFileName(UpdateManager.ActualPath.DllVersion.Url);
                lock (LockUpdate)
                {
                    _librariesPath = Path.GetTempPath() + fileName;
                }

                lock (LockUpdate)
                {
                    if (File.Exists(_librariesPath))
                    {
                        // A matching cached archive is reused; a mismatch or a null DllHash leads
                        // to deletion and a fresh download.
                        if (UpdateManager.ActualPath.DllHash != null && UpdateManager.ActualPath.DllHash.Url == CryptoHelper.CalculateMD5(_librariesPath))
                        {
                            FileUnblocker.Unblock(_librariesPath);
                            return File.Exists(_librariesPath);
                        }
                        File.Delete(_librariesPath);
                        using (var client = new InternetClient())
                        {
                            client.DownloadFile(UpdateManager.ActualPath.DllVersion.Url, _librariesPath);
                        }
                    }
                    else
                    {
                        using (var client = new InternetClient())
                        {
                            // Re-entering a lock this thread already holds is allowed by Monitor,
                            // so the nesting does not block.
                            lock (LockUpdate)
                            {
                                client.DownloadFile(UpdateManager.ActualPath.DllVersion.Url, _librariesPath);
                            }
                        }
                    }
                }

                lock (LockUpdate)
                {
                    // Unblock runs before the final check, so the archive is unblocked even if its
                    // MD5 then fails to match.
                    FileUnblocker.Unblock(_librariesPath);
                }

                lock (LockUpdate)
                {
                    return UpdateManager.ActualPath.DllHash != null && File.Exists(_librariesPath) && UpdateManager.ActualPath.DllHash.Url == CryptoHelper.CalculateMD5(_librariesPath);
                }
            }

            catch (Exception e)
            {
                LogManager.WriteExceptionToLog("LibraryUpdater", "IsLibrariesReadyToUpdate", e);
                return false;
            }
        }

        public static bool IsLibraryUpdated()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyHelper.GetAppName, UpdateManager.ActualPath.DllVersion.Version.ToString());
            var directory = new DirectoryInfo(path);
            return directory.Exists;
        }

        public static bool UpdateDll()
        {
            lock (LockUpdate)
            {
                try
                {
                    var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyHelper.GetAppName, UpdateManager.ActualPath.DllVersion.Version.ToString());
                    var directory = new DirectoryInfo(path);

                    // Removing an old copy first makes extraction start from an empty folder
                    // instead of merging with stale files.
                    if (directory.Exists)
                    {
                        directory.Delete(true);
                    }

                    // Needs _librariesPath from IsLibrariesReadyToUpdate; errors are logged and
                    // reported as false.
                    ZipFileHelper.Extract(_librariesPath, path);
                    return true;
                }
                catch (Exception e)
                {
                    LogManager.WriteExceptionToLog("LibraryUpdater", "UpdateDll", e);
                    return false;
                }

            }
        }
        #endregion

        #region Locks

        private static readonly object LockUpdate = new object();

        #endregion
    }
}
