/*
 * Finds programs on a Windows machine by reading the registry and builds ApplicationInfo records
 * for them. For a file extension, progids are gathered first from the current user's Explorer
 * entries for that extension and then from the class root's entry, all into one shared list that
 * skips duplicates. Each progid is then turned into its open command, an executable or DLL path
 * taken from that command, and the file description of that component. Exceptions at each registry
 * or file step are caught, so one bad entry drops only that entry or what remains of that read.
 * The external-editor methods combine .png and .jpg results, and the refresh method updates the
 * editor collection held in settings in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Core.Common.Entities.Settings;

namespace Core.Common.Helpers
{
    public static class ApplicationInfoHelper
    {
        /// <summary>
        /// List of "known" applications installed on system.
        /// </summary>
        public static List<ApplicationInfo> GetInstalledApps
        {
            // Each read walks every subkey under the machine-wide App Paths key and keeps only
            // entries whose default value mentions .exe and names an existing file; a new list is
            // built on every access.
            get
            {
                var list = new List<ApplicationInfo>();
                using (var root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths"))
                {
                    foreach (string exe in root.GetSubKeyNames())
                    {
                        // An exception for one subkey, such as a missing default value, skips only
                        // that subkey and the loop goes on.
                        try
                        {
                            using (var key = root.OpenSubKey(exe))
                            {
                                string appPath = key.GetValue(null).ToString();
                                if (appPath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    //in some cases "_key.GetValue(null))" yields "path.exe" ","-1"
                                    Regex r = new Regex("\\\"(?<noquote>.+?)\\\"");
                                    // The lazy pattern takes the text between the first pair of
                                    // quotes, so a quoted path followed by ",-1" leaves only the
                                    // path; an unquoted value is kept whole.
                                    Match match = r.Match(appPath);
                                    if (match.Success)
                                    {
                                        //remove quotes (if any) and comma (if any) "
                                        appPath = match.Groups["noquote"].ToString();
                                    }
                                    //validate whether this string contains valid path to the file (more validation might be done... like extensions validation etc.)
                                    if (appPath != null && File.Exists(appPath))
                                    {
                                        var app = new ApplicationInfo(appPath);
                                        list.Add(app);
                                    }                                    
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                return list;
            }
        }

        //for listing external editors from e.g. explorer
        /// <summary>
        /// List of applications for file extensions: .png and .jpg.
        /// </summary>
        public static ApplicationInfoCollection GetExternalEditorCollection()
        {
            // The .png results come first, so the first .png application becomes the default; a
            // component listed for both extensions appears twice because nothing here removes
            // duplicates.
            var apps = GetApplicationsForExtension(".png").ToList();
            apps.AddRange(GetApplicationsForExtension(".jpg"));
            // If neither extension yields an application, the default is null.
            var appsAndDefault = new ApplicationInfoCollection(apps, apps.FirstOrDefault());
            return appsAndDefault;
        }

        /// <summary>
        /// Changes the collection held in Settings.Default in place; this method does not save the
        /// settings.
        /// </summary>
        public static void RefreshExternalEditorCollection()
        {
            var extEdCollection = Properties.Settings.Default.ExternalEditorCollection;
            // Walking backwards keeps the indices of not yet visited entries valid while RemoveAt
            // shifts later items down.
            for (int i = extEdCollection.AppCollection.Count - 1; i >= 0; --i)
            {
                //if not exist then remove
                if (!File.Exists(extEdCollection.AppCollection[i].ComponentPath))
                {
                    extEdCollection.AppCollection.RemoveAt(i);
                }
            }

            var apps = GetApplicationsForExtension(".png").ToList();
            apps.AddRange(GetApplicationsForExtension(".jpg"));
            foreach (var app in apps)
            {
                // Entries are matched by exact, case-sensitive ComponentPath, so kept entries keep
                // their old data and only new components are appended.
                if (!extEdCollection.AppCollection.Select(r => r.ComponentPath).Contains(app.ComponentPath))
                    extEdCollection.AppCollection.Add(app);
            }

            //assert if default app exists in listed
            if (!extEdCollection.AppCollection.Select(r => r.ComponentPath).Contains(extEdCollection.DefaultApp?.ComponentPath))
            {
                // Reached when no listed entry has the default's path, including when the default
                // is null; the first remaining entry, or null for an empty collection, becomes the
                // new default.
                extEdCollection.DefaultApp = extEdCollection.AppCollection.FirstOrDefault();
            }
        }

        public static ApplicationInfo[] GetApplicationsForExtension(string extensionWithDot)
        {
            // One list is passed by ref to both lookups, so each progid is kept once, in the order
            // it was first seen.
            var progIds = new List<string>();
            // Get programs from "Open With List"
            // Using OpenWithList and OpenWithProgids properties
            GetProgramsFromOpenWithList(extensionWithDot, ref progIds);
            // Retrieve default programs associated with a specific extension
            GetDefaulPrograms(extensionWithDot, ref progIds);

            // The array is sized for the case where every progid resolves; size counts the filled
            // slots and the copy trims the unused tail. For example, 5 progids of which 3 resolve
            // give a 3-element result.
            int size = 0;
            var apps = new ApplicationInfo[progIds.Count];
            foreach (var progid in progIds)
            {
                ApplicationInfo app;
                if (GetApplicationInfo(progid, out app))
                {
                    apps[size++] = app;
                }
            }
            var result = new ApplicationInfo[size];
            System.Array.Copy(apps, result, size);
            return result;
        }

        #region "Open With process"
        /// <summary>
        /// Gets all "progids" from Open With
        /// </summary>		
        private static void GetProgramsFromOpenWithList(string extensionWithDot, ref List<string> progIds)
        {
            // An exception stops the rest of both reads, but progids already added stay in the
            // list.
            try
            {
                TryGetProgramsFromOpenWithList(extensionWithDot, ref progIds);
                // This also reads the class-root entries, which GetDefaulPrograms reads again
                // afterwards; the Contains checks keep that second pass from adding duplicates.
                TryGetDefaultPrograms(extensionWithDot, ref progIds);
            }
            catch (Exception)
            {
            }
        }

        private static void TryGetProgramsFromOpenWithList(string extensionWithDot, ref List<string> progIds)
        {
            string subkey = string.Format(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\{0}", extensionWithDot);
            using (var root = Registry.CurrentUser)
            {
                // Open Key
                using (var exts = root.OpenSubKey(subkey))
                {
                    if (exts != null)
                    {
                        // Read OpenWithProgids SubKey
                        using (var openWithProgids = exts.OpenSubKey("OpenWithProgids"))
                        {
                            if (openWithProgids != null)
                            {
                                // Under OpenWithProgids the progids are the value names, not the
                                // value data.
                                foreach (string valName in openWithProgids.GetValueNames())
                                {
                                    if (!progIds.Contains(valName))
                                    {
                                        progIds.Add(valName);
                                    }
                                }
                            }
                        }

                        // Read OpenWithList SubKey
                        using (var openWithList = exts.OpenSubKey("OpenWithList"))
                        {
                            if (openWithList != null)
                            {
                                // Get MRUList in which progIds is ordered
                                string mruList = openWithList.GetValue("MRUList").ToString();

                                // Iterate progIds
                                for (int i = 0; i < mruList.Length; i++)
                                {
                                    // Each character of MRUList names a value, such as "a" or "b",
                                    // whose data is added, so entries are read in MRUList order.
                                    char c = mruList[i];
                                    // A letter with no matching value makes ToString throw, which
                                    // ends this read in the caller's catch.
                                    string val = openWithList.GetValue(c.ToString()).ToString();
                                    if (!progIds.Contains(val))
                                    {
                                        progIds.Add(val);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On failure, the progids gathered before the exception are kept.
        /// </summary>
        private static void GetDefaulPrograms(string extensionWithDot, ref List<string> progIds)
        {
            try
            {
                TryGetDefaultPrograms(extensionWithDot, ref progIds);
            }
            catch
            {
            }
        }

        private static void TryGetDefaultPrograms(string extensionWithDot, ref List<string> progIds)
        {
            using (var root = Registry.ClassesRoot)
            {
                // Open Key
                using (var ext = root.OpenSubKey(extensionWithDot))
                {
                    // Read OpenWithList SubKey
                    using (var openWithList = ext.OpenSubKey("OpenWithList"))
                    {
                        if (openWithList != null)
                        {
                            // In the class-root key, OpenWithList entries are subkey names rather
                            // than value names.
                            foreach (string progId in openWithList.GetSubKeyNames())
                            {
                                if (!progIds.Contains(progId))
                                {
                                    progIds.Add(progId);
                                }
                            }
                        }
                    }

                    // Read OpenWithProgids SubKey
                    using (var openWithProgids = ext.OpenSubKey("OpenWithProgids"))
                    {
                        if (openWithProgids != null)
                        {
                            foreach (string valName in openWithProgids.GetValueNames())
                            {
                                if (!progIds.Contains(valName))
                                {
                                    progIds.Add(valName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets ApplicationInfo information like name, 
        /// </summary>
        /// <param name="progid">ProgID string</param>		
        private static bool GetApplicationInfo(string progid, out ApplicationInfo info)
        {
            // info is always set to a new object first, so the out value is non-null even when
            // false is returned.
            info = new ApplicationInfo();

            try
            {
                return TryFillApplicationInfo(progid, ref info);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The three steps run in order and stop at the first failure; info is filled only when all
        /// succeed and otherwise keeps its default values.
        /// </summary>
        private static bool TryFillApplicationInfo(string progid, ref ApplicationInfo info)
        {
            bool result = false;

            string cmdFromRegistry;
            if (GetCommand(progid, out cmdFromRegistry))
            {
                string pathToExecute = null;
                string componentPath = null;
                string name = null;

                // GetExecutablePath turns the %1 placeholder into {0} for later formatting, and
                // the friendly-name step runs only once a non-empty component path exists.
                result = GetExecutablePath(cmdFromRegistry, out pathToExecute)
                            && GetComponentPath(cmdFromRegistry, out componentPath)
                            && GetFriendlyName(componentPath, out name);

                if (result)
                {
                    info.ComponentPath = componentPath;
                    info.PathToExecute = pathToExecute;
                    info.FriendlyName = name;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets command used to open file with a program
        /// </summary>
        private static bool GetCommand(string progid, out string pathToExecute)
        {
            bool result = false;
            pathToExecute = "";
            using (var root = Registry.ClassesRoot)
            {
                RegistryKey key;
                // The progid's own open command is tried first; if that key is absent, the progid
                // is looked up as an entry under Applications.
                key = root.OpenSubKey(string.Format(@"{0}\shell\open\command", progid));

                if (key == null)
                {
                    key = root.OpenSubKey(string.Format(@"Applications\{0}\shell\open\command", progid));
                }

                if (key != null)
                {
                    // An empty or missing default value becomes an empty command, which later fails
                    // to yield a component path.
                    pathToExecute = Convert.ToString(key.GetValue(null));
                    // Success means only that the key exists; an empty or missing command still
                    // returns true.
                    result = true;
                    key.Close();
                }
            }

            return result;
        }

        private static bool GetExecutablePath(string commandFromRegistry, out string pathToExecute)
        {
            bool result = false;
            pathToExecute = "";
            try
            {
                // For example "C:\Tools\app.exe" "%1" becomes "C:\Tools\app.exe" "{0}".
                pathToExecute = commandFromRegistry.Replace("%1", "{0}").Trim();
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }


        private static bool GetComponentPath(string commandFromRegistry, out string componentPath)
        {
            bool result = false;
            componentPath = "";
            try
            {
                componentPath = TryExtractComponentPath(commandFromRegistry);

                // Fails when the extractor finds no drive-letter path ending in .dll or .exe and
                // returns null.
                result = componentPath != null && componentPath != "";
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Extracts an application component path from a longer string e.g. C:\WINDOWS\system32\rundll32.exe c:\WINDOWS\system32\url.dll,FileProtocolHandler "1" -> url.dll
        /// </summary>
        private static string TryExtractComponentPath(string commandFromRegistry)
        {
            string resultComponentPath = null;
            // The first alternative matches a quoted drive-letter path ending in .dll or .exe,
            // greedy so spaces are allowed; the second matches an unquoted drive-letter path
            // without whitespace. The extension match ignores case.
            Regex rx = new Regex("\\\"[a-zA-Z]\\:.+(\\.(?i:dll)|\\.(?i:exe))\\\"|[a-zA-Z]\\:[^\\s]+(\\.(?i:dll)|\\.(?i:exe))");
            Match mx = rx.Match(commandFromRegistry);

            while (mx.Success)
            {
                // Matches containing rundll are skipped so that, for rundll32 commands, the DLL
                // argument is returned rather than the host program.
                if (mx.Value.ToString().ToLower().Contains("rundll"))
                {
                    mx = mx.NextMatch();
                    continue;
                }

                break; //first success surely
            }

            if (mx.Success)
            {
                resultComponentPath = mx.Value.ToString().Trim();
                resultComponentPath = RemoveQuotationMarks(resultComponentPath);
            }
            return resultComponentPath;
        }

        /// <summary>
        /// Replaces quotes if they occur
        /// </summary>
        private static string RemoveQuotationMarks(string lineWhereCanBeQuotes)
        {
            string result = lineWhereCanBeQuotes;
            // The greedy group takes everything between the first and last quote.
            Regex rx = new Regex("\\\"(?<notquoted>.*)\\\"");
            Match match = rx.Match(lineWhereCanBeQuotes);
            if (match.Success)
            {
                result = match.Groups["notquoted"].Value.ToString();
            }
            return result;
        }

        /// <summary>
        /// Gets application component file description
        /// </summary>
        /// <param name="componentPath">Application component path</param>		
        private static bool GetFriendlyName(string componentPath, out string friendlyName)
        {
            bool result = true;
            // The file name is set first so it stays as the name if the description lookup throws,
            // though false is then returned; on success it is replaced by FileDescription, which
            // may be null or empty.
            friendlyName = Path.GetFileName(componentPath);

            try
            {
                friendlyName = TryGetFriendlyName(componentPath);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private static string TryGetFriendlyName(string componentPath)
        {
            return FileVersionInfo.GetVersionInfo(componentPath).FileDescription;
        }
        #endregion
        /// <summary>
        /// Compared against ProcessName exactly, so case and spelling must match.
        /// </summary>
        private static readonly string[] IgnoredProcessList = { "SystemSettings", "ApplicationFrameHost" };
        public static List<Process> GetRunningTaskList()
        {
            // "." means the local machine; only processes with a non-empty main window title and a
            // name outside IgnoredProcessList are returned.
            Process[] procs = Process.GetProcesses(".");
            return procs.Where(r=>!string.IsNullOrEmpty(r.MainWindowTitle) && !IgnoredProcessList.Contains(r.ProcessName)).ToList();
        }
    }
}
