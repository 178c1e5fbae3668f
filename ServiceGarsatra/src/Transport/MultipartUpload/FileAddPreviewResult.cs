namespace Service.Garsatra.Transport.MultipartUpload
{
    public class FileAddPreviewResult
    {
        public FileAddPreviewResult(bool isSucceded)
        {
            IsSucceded = isSucceded;
        }

        /// <summary>
        /// The API took the preview.
        /// </summary>
        public bool IsSucceded { get; }
    }
}
