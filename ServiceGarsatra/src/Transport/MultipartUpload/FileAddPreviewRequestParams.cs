namespace Service.Garsatra.Transport.MultipartUpload
{
    /// <summary>
    /// The preview picture of an uploaded file: PNG bytes and their size in pixels.
    /// </summary>
    public class FileAddPreviewRequestParams
    {
        public string FileID { get; set; }

        public byte[] PreviewBuffer { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
