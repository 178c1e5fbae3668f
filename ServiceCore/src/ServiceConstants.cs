using Service.Core.Properties;

namespace Service.Core
{
    public static class ServiceConstants
    {
        /// <summary>
        /// The address of the update server's version list; empty when none is set.
        /// </summary>
        public static string UpdateURL => Settings.Default.UpdateURL;
    }
}
