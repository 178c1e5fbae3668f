/*
 * Base for login requests whose reply is a LoginResponse. Its constructor fills device_info, so
 * each derived request sends device details.
 */
using Newtonsoft.Json;
using Service.Garsatra.API.Methods;

namespace Service.Garsatra.API.Login
{
    public abstract class BaseLoginRequest : GarsatraPostMethod<LoginResponse>
    {
        protected BaseLoginRequest()
        {
            DeviceInfoItem = new DeviceInfoItem();
        }

        #region [ Request parameters ]

        [JsonProperty("device_info")]
        public DeviceInfoItem DeviceInfoItem { get; set; }

        #endregion
    }
}
