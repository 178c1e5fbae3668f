using System;
using System.Reflection;

namespace Core.Data.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The name of the running program: its entry assembly, or this library when none is known.
        /// </summary>
        public static string GetAppName => (Assembly.GetEntryAssembly() ?? typeof(AssemblyHelper).Assembly).GetName().Name;

        /// <summary>
        /// The version of the running program: its entry assembly, or this library when none is known.
        /// </summary>
        public static Version GetExeVersion => (Assembly.GetEntryAssembly() ?? typeof(AssemblyHelper).Assembly).GetName().Version;
    }
}
