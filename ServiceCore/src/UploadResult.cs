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
            UrlShare = urlShare ?? url;
        }

        /// <summary>
        /// The file's own address at the service.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The link to share: the service's public link when it made one, else the file's own address.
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
