using System.Collections.Generic;

namespace Core.Common.Entities.Settings
{
    /// <summary>
    /// The external editors the user can open an image with, and the one used by default.
    /// </summary>
    public class ApplicationInfoCollection
    {
        public ApplicationInfoCollection()
        {
        }

        public ApplicationInfoCollection(IEnumerable<ApplicationInfo> apps, ApplicationInfo defaultApp)
        {
            AppCollection = new List<ApplicationInfo>(apps);
            DefaultApp = defaultApp;
        }

        public List<ApplicationInfo> AppCollection { get; set; } = new List<ApplicationInfo>();

        public ApplicationInfo DefaultApp { get; set; }
    }
}
