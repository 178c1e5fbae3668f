using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Core.Data.Extensions
{
    /// <summary>
    /// Keeps track of the settings classes of every part: each one registers itself here from its
    /// static constructor.
    /// </summary>
    public static class ApplicationSettingsBaseExtension
    {
        public static event Func<ApplicationSettingsBase> GetInstance;

        public static event Action ResetInstanceToDefault;

        public static IEnumerable<ApplicationSettingsBase> GetAllSettingsInstances()
        {
            var handlers = GetInstance?.GetInvocationList() ?? new Delegate[0];
            return handlers.Cast<Func<ApplicationSettingsBase>>().Select(r => r()).ToList();
        }

        /// <summary>
        /// Restores the defaults of every property but the kept ones, runs the part's own
        /// initialisation and saves.
        /// </summary>
        public static void ResetToDefault(ApplicationSettingsBase settings, Action init, IEnumerable<string> keptProperties)
        {
            var kept = (keptProperties ?? Enumerable.Empty<string>()).ToDictionary(r => r, r => settings[r]);
            settings.Reset();
            foreach (var pair in kept)
            {
                settings[pair.Key] = pair.Value;
            }
            init?.Invoke();
            settings.Save();
        }
    }
}
