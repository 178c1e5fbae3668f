using System;

namespace Service.Core
{
    public class UploadParameters
    {
        public UploadParameters(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        /// <summary>
        /// The key under which the upload reports its progress.
        /// </summary>
        public Guid UploadProgressKey { get; set; } = Guid.NewGuid();
    }
}
