/*
 * Downloads an XML list of published builds, on demand or hourly, and picks the one matching this
 * machine's Windows and .NET Framework versions. It then decides whether an executable or library
 * update is pending. The chosen entry is kept in ActualAssembly and ActualPath, which ExeUpdater
 * and LibraryUpdater read, so their methods only work after a check. Checks run on a pool or timer
 * thread, are serialized by a lock and always end by raising UpdatesCheckFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Core.Common.Properties;
using Core.Common.Server;
using Core.Data.Helpers;
using Core.Data.Logger;
using Service.Core;
using Service.Core.Managers;

namespace Core.Common.Update
{
    public static class UpdateManager
    {
        #region Fields

        internal static ActualAssemblyInfo ActualAssembly;
        /// <summary>
        /// Null until a check finishes, or when no listed build suits this machine.
        /// </summary>
        public static VersionName ActualPath;

        private const int CheckIntervalInMilliseconds = 3600000; // перевірка з інтервалом 1 год
        private static Timer _libraryUpdateTimer;

        #endregion

        #region Events

        /// <summary>
        /// Raised with a null sender on the pool or timer thread that ran the check, so UI handlers
        /// must marshal to their own thread.
        /// </summary>
        public static event EventHandler<UpdateEventArgs> UpdatesCheckFinished;

        private static void RaiseUpdatesCheckFinished(bool isAbleCheck, bool isExeReadyToUpdate, bool isLibReadyToUpdate)
        {
            UpdatesCheckFinished?.Invoke(null, new UpdateEventArgs(isAbleCheck, isExeReadyToUpdate, isLibReadyToUpdate));
        }

        #endregion

        #region Public methodes

        public static void BeginCheckUpdates()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                CheckUpdates();
            });            
        }

        private static async System.Threading.Tasks.Task<bool> CheckQuoteForUpdate(string version, string current)
        {
            return await UpdateQuoteManager.QuoteUpdate(version, current);
        }

        private static void CheckUpdates()
        {
            // Keeps a manual check and a timer tick from running at once and overwriting
            // ActualPath midway.
            lock (Locker)
            {
                var isCheckSucceded = false;
                var isExeReadyToUpdate = false;
                var isLibReadyToUpdate = false;

                var actualListOfAssemblies = GetActualAssemblyInfoList();
                if (actualListOfAssemblies != null)
                {
                    try
                    {
                        // Windows 8 reports 6.2; such systems read Version1 of each entry, older
                        // ones Version2.
                        var isWindows8OrLater = Environment.OSVersion.Version >= new Version("6.2");
                        var versions = isWindows8OrLater ? SerializationHelper.XmlToObject<List<ActualAssemblyInfo>>(actualListOfAssemblies).OrderByDescending(r => r.OSVersion.Version1.NetVersion.Version) : SerializationHelper.XmlToObject<List<ActualAssemblyInfo>>(actualListOfAssemblies).OrderByDescending(r => r.OSVersion.Version2.NetVersion.Version);

                        var netVersion = SystemInfoHelper.GetNetFrameworkVersion();
                        // Entries are sorted by required .NET version, highest first, so the first
                        // not above the installed one is the newest usable. Example: entries
                        // needing 4.8, 4.6.2 and 4.5 with 4.7.2 installed pick 4.6.2.
                        ActualAssembly = isWindows8OrLater ? versions.FirstOrDefault(r => r.OSVersion.Version1.NetVersion.Version <= netVersion) : versions.FirstOrDefault(r => r.OSVersion.Version2.NetVersion.Version <= netVersion);

                        ActualPath = ActualAssembly == null ? null : isWindows8OrLater ? ActualAssembly.OSVersion.Version1 : ActualAssembly.OSVersion.Version2;

                        // The chosen build also states a minimum OS version; below it nothing is
                        // updated, yet the check still counts as succeeded.
                        if (ActualPath != null && Environment.OSVersion.Version >= ActualPath.Version)
                        {
                            // The executable takes precedence; libraries are checked only when it
                            // is current, so both ready flags are never true together.
                            if (ExeUpdater.IsExeToUpdate)
                            {
                                var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                                // Major.Minor.Build, e.g. 3.2.15 for assembly version 3.2.15.0.
                                var version = $"{currentVersion.Major}.{currentVersion.Minor}.{currentVersion.Build}";

                                // The setting remembers the last version the quote allowed, so the
                                // server is asked once per new version; a refused quote leaves the
                                // update not ready.
                                if (Settings.Default.AllowedVersionQuoteForUpdate != ActualPath.ExeVersion?.Version.ToString())
                                {
                                    if (CheckQuoteForUpdate(ActualPath.ExeVersion?.Version.ToString(), version).GetAwaiter().GetResult())
                                    {
                                        Settings.Default.AllowedVersionQuoteForUpdate = ActualPath.ExeVersion?.Version.ToString();
                                        Settings.Default.Save();

                                        isExeReadyToUpdate = ExeUpdater.IsExeReadyToUpdate();
                                    }
                                }
                                else
                                {
                                    isExeReadyToUpdate = ExeUpdater.IsExeReadyToUpdate();
                                }
                            }
                            else if (LibraryUpdater.IsLibrariesToUpdate)
                            {
                                isLibReadyToUpdate = LibraryUpdater.IsLibrariesReadyToUpdate();
                            }
                        }

                        isCheckSucceded = true;

                        LogManager.WriteMessageToLog("UpdateManager.CheckUpdates", $"Checking for updates. EXE: {isExeReadyToUpdate}, DLL: {isLibReadyToUpdate}");
                    }
                    catch (Exception e)
                    {
                        LogManager.WriteExceptionToLog("UpdateManager.CheckUpdates", e);
                        isCheckSucceded = false;
                    }
                }

                // Raised on every path, with all flags false when the list could not be fetched.
                RaiseUpdatesCheckFinished(isCheckSucceded, isExeReadyToUpdate, isLibReadyToUpdate);
            }
        }

        public static void StartSilentUpdate()
        {
            // The first tick comes after one full interval, not immediately, then repeats.
            _libraryUpdateTimer = new Timer(state =>
            {
                CheckUpdates();
            }, null, CheckIntervalInMilliseconds, CheckIntervalInMilliseconds);
        }

        public static void StopSilentUpdate()
        {
            _libraryUpdateTimer?.Dispose();
        }

        #endregion

        #region Utils

        /// <summary>
        /// Returns the list as UTF-8 text, or null on any failure, including a missing UpdateURL,
        /// which CheckUpdates reports as unable to check.
        /// </summary>
        private static string GetActualAssemblyInfoList()
        {
            using (var client = new InternetClient())
            {
                try
                {
                    if(string.IsNullOrEmpty(ServiceConstants.UpdateURL))
                    {
                        throw new ArgumentNullException("UpdateURL", ServiceConstants.UpdateURL + " is not provided");
                    }

                    var data = client.DownloadData(ServiceConstants.UpdateURL);
                    return Encoding.UTF8.GetString(data, 0, data.Length);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion

        #region Locks

        private static readonly object Locker = new object();

        #endregion
    }

    public class UpdateEventArgs : EventArgs
    {
        /// <summary>
        /// False when the list could not be downloaded or processing it threw.
        /// </summary>
        public bool IsAbleToCheckUpdates { get; }
        public bool IsExeReadyToUpdate { get; }
        public bool IsLibraryReadyToUpdate { get; }

        public UpdateEventArgs(bool isAbleCheckUpdates, bool isExeReadyToUpdate, bool isLibraryReadyToUpdate)
        {
            IsAbleToCheckUpdates = isAbleCheckUpdates;
            IsExeReadyToUpdate = isExeReadyToUpdate;
            IsLibraryReadyToUpdate = isLibraryReadyToUpdate;
        }
    }
}
