namespace Service.Core
{
    public abstract class UploadResult
    {
    }

    public class UploadSuccessResult : UploadResult
    {
        public UploadSuccessResult(string url, string urlShare = null)
        {
            Url = url;
            UrlShare = urlShare;
        }

        /// <summary>
        /// The file's own address at the service.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The public link to share, when the service made one.
        /// </summary>
        public string UrlShare { get; }
    }

    public class UploadFailResult : UploadResult
    {
        public UploadFailResult()
        {
        }

        public UploadFailResult(int code)
        {
            Code = code;
        }

        /// <summary>
        /// The service's error code, when it gave one.
        /// </summary>
        public int? Code { get; }
    }

    public class UploadCanceledResult : UploadResult
    {
    }
}
