using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Core.Data.Logger;
using Core.Data.Managers;
using Service.AmazonS3.Properties;
using Service.AmazonS3.Transport;
using Service.Core;
using Service.Core.Helpers;
using Service.Core.Interfaces;
using Service.Core.Transport;

namespace Service.AmazonS3
{
    /// <summary>
    /// Uploads to the user's Amazon S3 bucket. The bucket test, which the upload flow runs first,
    /// saves the bucket's address and region; the upload puts the file there under Path. An object
    /// of the same name is replaced, as S3 does.
    /// </summary>
    public sealed class S3Uploader : Uploader, ICheckableConnection
    {
        /// <summary>
        /// This is the only instance, because the constructor is private.
        /// </summary>
        public static readonly S3Uploader Instance = new S3Uploader();

        private S3Uploader() { }

        #region Override methods

        public override async Task<UploadResult> UploadFile(UploadParameters args)
        {
            try
            {
                var fileName = UploaderHelper.PrepareFileName(Path.GetFileName(args.FilePath));
                var folder = (Settings.Default.Path ?? string.Empty).Trim('/');
                var pathInBucket = "/" + (folder.Length > 0 ? folder + "/" : string.Empty) + fileName;

                var uploadSettings = new AmazonUploadRequestSettings(Settings.Default.AccessKeyId,
                    CryptoHelper.Decrypt(Settings.Default.SecretAccessKey, nameof(UploadFile)), Settings.Default.Region,
                    Settings.Default.BucketAddress, pathInBucket, args.FilePath, args.UploadProgressKey);
                var request = new S3UploadRequest();
                request.Percent += ProgressManager.SetProgress;
                await request.UploadFile(uploadSettings);

                // BaseUrl is the bucket's public address, so the folder comes between it and the name.
                var baseUrl = folder.Length > 0 ? (Settings.Default.BaseUrl ?? string.Empty).TrimEnd('/') + "/" + folder : Settings.Default.BaseUrl;
                LogManager.WriteMessageToLog(nameof(S3Uploader), nameof(UploadFile), "S3 uploader: upload success");

                return new UploadSuccessResult(UploaderHelper.FormatBaseUrl(baseUrl, fileName));
            }
            catch (Exception exception)
            {
                LogManager.WriteExceptionToLog(exception, "");

                return new UploadFailResult();
            }
        }

        public override void CancelUploadFile() { }

        protected override ApplicationSettingsBase GetServiceSettings => Settings.Default;

        #endregion

        #region Overriden properties

        public override bool IsAbleToUpload =>
            !string.IsNullOrEmpty(Settings.Default.AccessKeyId) && !string.IsNullOrEmpty(Settings.Default.BucketName) &&
            !string.IsNullOrEmpty(CryptoHelper.Decrypt(Settings.Default.SecretAccessKey, nameof(IsAbleToUpload)));

        public override bool IsRestricted => !LicenseHelper.StorageS3;

        public override string ServiceName => "Amazon S3";

        #endregion

        #region Connection state

        /// <summary>
        /// Tests the selected bucket with the stored keys; on success its address and region are
        /// saved for the upload. Any failure counts as unreachable.
        /// </summary>
        public override async Task<bool> CheckConnection()
        {
            try
            {
                return await S3HeadBucketRequest.CreateWithBucketName(Settings.Default.BucketName, Settings.Default.Region)
                    .CheckBucketAvailable(Settings.Default.AccessKeyId,
                        CryptoHelper.Decrypt(Settings.Default.SecretAccessKey, nameof(CheckConnection)));
            }
            catch (Exception exception)
            {
                LogManager.WriteExceptionToLog(exception, "");
                return false;
            }
        }

        #endregion
    }
}
