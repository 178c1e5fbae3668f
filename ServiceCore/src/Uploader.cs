using System.Configuration;
using System.Threading.Tasks;

namespace Service.Core
{
    /// <summary>
    /// One storage service the program can upload to.
    /// </summary>
    public abstract class Uploader
    {
        public abstract string ServiceName { get; }

        /// <summary>
        /// The service has what it needs to upload: a signed-in account or complete credentials.
        /// </summary>
        public abstract bool IsAbleToUpload { get; }

        /// <summary>
        /// The user's plan does not allow this service.
        /// </summary>
        public abstract bool IsRestricted { get; }

        protected abstract ApplicationSettingsBase GetServiceSettings { get; }

        public abstract Task<UploadResult> UploadFile(UploadParameters args);

        public abstract Task<bool> CheckConnection();

        public abstract void CancelUploadFile();
    }
}
