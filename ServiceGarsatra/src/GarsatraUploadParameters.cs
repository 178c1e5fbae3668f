/*
 * Extends the core upload parameters with an optional target folder id, which GarsatraUploader
 * passes on to the multipart upload.
 */
using Service.Core;

namespace Service.Garsatra
{
    public class GarsatraUploadParameters : UploadParameters
    {
        public GarsatraUploadParameters(string filePath) : base(filePath)
        {
        }

        public GarsatraUploadParameters(string filePath, string folderId) : this(filePath)
        {
            FolderId = folderId;
        }

        public string FolderId { get; set; }
    }
}
