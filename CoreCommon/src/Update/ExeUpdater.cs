/*
 * Downloads the installer for a newer executable version to the temp folder, checks it against the
 * published MD5, and later runs it silently with elevation before shutting the application down.
 * Both steps read UpdateManager.ActualPath, so an update check must have filled it first.
 * IsExeReadyToUpdate must succeed before UpdateExe, because it sets the installer path that
 * UpdateExe hands to msiexec.
 */
using System;
using System.Diagnostics;
using System.IO;
using Core.Data.Commands;
using Core.Common.Helpers;
using Core.Common.Managers;
using Core.Common.Server;
using Core.Data.Helpers;
using Core.Data.Logger;

namespace Core.Common.Update
{
    public static class ExeUpdater
    {
        private static string _installerPath;

        #region Properties

        internal static bool IsExeToUpdate
        {
            get
            {
                // True only when the server lists an executable version greater than the running
                // one.
                return AssemblyHelper.GetExeVersion < UpdateManager.ActualPath.ExeVersion?.Version;
            }
        }

        #endregion

        #region Methodes

        internal static bool IsExeReadyToUpdate()
        {
            try
            {
                var fileName = Path.GetFileName(UpdateManager.ActualPath.ExeVersion.Url);
                lock (LockUpdate)
                {
                    // For a URL ending in Setup.msi this is the temp folder plus Setup.msi;
                    // Path.GetTempPath ends with a separator, so concatenation suffices.
                    _installerPath = Path.GetTempPath() + fileName;
                }

                lock (LockUpdate)
                {
                    if (File.Exists(_installerPath))
                    {
                        // A cached installer whose MD5 equals ExeHash.Url is reused without
                        // downloading; otherwise, including when ExeHash is null, it is deleted
                        // and fetched again.
                        if (UpdateManager.ActualPath.ExeHash != null && UpdateManager.ActualPath.ExeHash.Url == CryptoHelper.CalculateMD5(_installerPath))
                        {
                            return File.Exists(_installerPath);
                        }
                        File.Delete(_installerPath);
                        using (var client = new InternetClient())
                        {
                            client.DownloadFile(UpdateManager.ActualPath.ExeVersion.Url, _installerPath);
                        }
                    }
                    else
                    {
                        using (var client = new InternetClient())
                        {
                            client.DownloadFile(UpdateManager.ActualPath.ExeVersion.Url, _installerPath);
                        }
                    }
                }

                lock (LockUpdate)
                {
                    // The download counts as ready only after its MD5 matches; a null ExeHash
                    // always yields false.
                    return UpdateManager.ActualPath.ExeHash != null && File.Exists(_installerPath) && UpdateManager.ActualPath.ExeHash.Url == CryptoHelper.CalculateMD5(_installerPath);
                }
            }

            catch (Exception e)
            {
                // Any failure, such as a broken download, is logged and reported as not ready.
                LogManager.WriteExceptionToLog("ExeUpdater", "IsExeReadyToUpdate", e);
                return false;
            }
        }

        public static void UpdateExe()
        {
            lock (LockUpdate)
            {
                // Installer start and Shutdown run on the main thread; if starting msiexec throws,
                // the error is logged and the application keeps running.
                MainCommand.ExecuteInMainThread(() =>
                {
                    try
                    {
                        var tempFile = Path.GetTempPath() + CryptoHelper.GetDeviceUUID();
                        if(File.Exists(tempFile) == false)
                        {
                            File.Create(tempFile).Close();
                        }

                        var startInfo = new ProcessStartInfo("msiexec.exe")
                        {
                            UseShellExecute = true,
                            Arguments = "/i \"" + _installerPath + "\" /qn LAUNCHAPPONEXIT=0",
                            Verb = "runas"
                        };

                        Process.Start(startInfo);
                        ApplicationManager.Instance.Shutdown();
                    }
                    catch (Exception e)
                    {
                        LogManager.WriteExceptionToLog("ExeUpdater", "UpdateExe", e);
                    }
                });
            }
        }
        #endregion

        #region Locks

        /// <summary>
        /// Separate from LibraryUpdater's lock, so the two updaters never block each other.
        /// </summary>
        private static readonly object LockUpdate = new object();

        #endregion
    }
}
