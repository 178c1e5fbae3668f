using System;
using System.Reflection;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Core.Data.Helpers
{
    public static class SystemInfoHelper
    {
        /// <summary>
        /// Lowest Release value of each .NET Framework 4.5 and later version, newest first.
        /// </summary>
        private static readonly (int Release, Version Version)[] Releases =
        {
            (533320, new Version(4, 8, 1)), (528040, new Version(4, 8)), (461808, new Version(4, 7, 2)),
            (461308, new Version(4, 7, 1)), (460798, new Version(4, 7)), (394802, new Version(4, 6, 2)),
            (394254, new Version(4, 6, 1)), (393295, new Version(4, 6)), (379893, new Version(4, 5, 2)),
            (378675, new Version(4, 5, 1)), (378389, new Version(4, 5))
        };

        /// <summary>
        /// The installed .NET Framework version from the Release value in the registry; when the registry
        /// does not tell (Mono), the framework this library is built for, which the running one provides.
        /// Environment.Version can't stand in: it is 4.0.30319.42000 for every framework from 4.6 on.
        /// </summary>
        public static Version GetNetFrameworkVersion()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    if (key?.GetValue("Release") is int release)
                    {
                        foreach (var entry in Releases)
                        {
                            if (release >= entry.Release)
                            {
                                return entry.Version;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            var target = typeof(SystemInfoHelper).Assembly.GetCustomAttribute<TargetFrameworkAttribute>();
            return target != null ? new FrameworkName(target.FrameworkName).Version : Environment.Version;
        }
    }
}
