using System;
using Core.Data.Helpers;
using Newtonsoft.Json;

namespace Service.Garsatra.API.Methods
{
    /// <summary>
    /// The device_info block sign-in requests send: which machine, system and program version the
    /// account is used from.
    /// </summary>
    public class DeviceInfoItem
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; } = CryptoHelper.GetDeviceUUID();

        [JsonProperty("os")]
        public string Os { get; set; } = Environment.OSVersion.ToString();

        [JsonProperty("app_version")]
        public string AppVersion { get; set; } = AssemblyHelper.GetExeVersion.ToString();
    }
}
