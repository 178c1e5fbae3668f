/*
 * Uploads files to Garsatra as a single Uploader instance. UploadFile first requires a stored
 * token. When license limits are on, it refuses files that break the size, extension, monthly
 * count or storage limits, showing an alert for the first breach. It then runs a multipart upload
 * with progress forwarded to ProgressManager and maps the cancel, confirm and error responses to
 * upload results. On success it returns a page link, plus a direct link when the GetLinkType
 * callback asks for one. It also starts a background task that uploads a PNG preview whose shorter
 * side is at most 400 pixels.
 */
using System;
using System.Configuration;

using System.Drawing.Imaging;
using System.Threading.Tasks;
using Core.Common.Language;
using Core.Common.Managers;
using Core.Data;

using Core.Data.Managers;
using Service.Core;
using Core.Data.Helpers;
using System.IO;
using System.Windows;
using System.Diagnostics;
using Service.Garsatra.Transport.MultipartUpload;
using Service.Garsatra.API.File.MultipartUpload;
using Core.Data.Logger;
using Service.Garsatra.Entities;
using Service.Garsatra.Properties;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using Bitmap = System.Drawing.Bitmap;
using Size = System.Drawing.Size;

namespace Service.Garsatra
{
    public sealed class GarsatraUploader : Uploader
    {
        /// <summary>
        /// The constructor is private, so this field is the only instance.
        /// </summary>
        public static readonly GarsatraUploader Instance = new GarsatraUploader();

        /// <summary>
        /// Must be set by the host before uploading. If it is null, returns null, or returns a
        /// value other than the two handled cases, a successful upload throws below and is reported
        /// as a failure.
        /// </summary>
        public static Func<GarsatraLinkType> GetLinkType;

        private GarsatraUploader()
        {
        }

        public override string ServiceName { get; } = "Garsatra";

        protected override ApplicationSettingsBase GetServiceSettings => Settings.Default;
        /// <summary>
        /// Only checks that a token is stored; nothing is sent to the server, and CheckConnection
        /// reuses this test.
        /// </summary>
        public override bool IsAbleToUpload => !string.IsNullOrEmpty(Settings.Default.Token);
        public override bool IsRestricted
        {
            get
            {
                return !LicenseHelper.StorageGarsatra;
            }
        }

        public override Task<bool> CheckConnection()
        {
            return Task.FromResult(IsAbleToUpload);
        }

        public override async Task<UploadResult> UploadFile(UploadParameters args)
        {
            if (!IsAbleToUpload)
                return new UploadFailResult();

            // All license checks are skipped while TemporaryDisabled is set.
            if (LicenseHelper.IsLimitsEnabled && !LicenseHelper.TemporaryDisabled)
            {
                var file = new FileInfo(args.FilePath);
                if (file.Length > LicenseHelper.MaxFileSize)
                {
                    new AlertManager(LanguageManager.Instance.UserCheck_LargeFile, LanguageManager.Instance.UserCheck_LargeFileText, LanguageManager.Instance.FreePlan_Hyperlink, UpgradeAction).Show();
                    return new UploadFailResult();
                }
                // AllowedExtensions is a string, so this is a substring test on the lower-cased
                // simple extension; the value "All" lets every extension through.
                if (!LicenseHelper.AllowedExtensions.Contains(StringHelper.GetSimpleExtension(file.Extension.ToLower())) && LicenseHelper.AllowedExtensions != "All")
                {
                    new AlertManager(LanguageManager.Instance.UserCheck_WrongExtension, LanguageManager.Instance.UserCheck_WrongExtensionText, LanguageManager.Instance.UserCheck_UpgradeButton, UpgradeAction).Show();
                    return new UploadFailResult();
                }
                // With MonthlyUpload at 10, the tenth upload of the period passes and the eleventh
                // is refused.
                if (LicenseHelper.UploadsThisPeriod >= LicenseHelper.MonthlyUpload)
                {
                    new AlertManager(LanguageManager.Instance.UserCheck_LimitFiles, LanguageManager.Instance.UserCheck_LimitFilesText, LanguageManager.Instance.FreePlan_Hyperlink, UpgradeAction).Show();
                    return new UploadFailResult();
                }
                try
                {
                    // checked makes the addition throw OverflowException instead of wrapping to a
                    // negative sum, which would pass the comparison.
                    if (checked(LicenseHelper.CurrentStorageVolume + file.Length) > LicenseHelper.MaxStorageVolume)
                    {
                        new AlertManager(LanguageManager.Instance.UserCheck_NoStorageSpace, LanguageManager.Instance.UserCheck_NoStorageSpaceText, LanguageManager.Instance.UserCheck_UpgradeButton, UpgradeAction).Show();
                        return new UploadFailResult();
                    }
                }
                catch (OverflowException)
                {
                    // After an overflow, the upload is refused only when the stored volume already
                    // equals the maximum; otherwise it continues.
                    if (LicenseHelper.CurrentStorageVolume == LicenseHelper.MaxStorageVolume)
                    {
                        NotificationManager.ShowSimpleText(
                        LanguageManager.Instance.UserCheck_NoStorageSpace, null, 3000);
                        return new UploadFailResult();
                    }
                }
            }

            // Created outside the try so the finally block can unsubscribe from it.
            var request = new MultipartUploadFacade(args.UploadProgressKey);
            try
            {
                // FolderId is null when the caller passed plain UploadParameters.
                var folderId = (args as GarsatraUploadParameters)?.FolderId;
                // The handler is removed in finally on every path, including cancel, error and
                // exception.
                request.UploadPercent += ProgressManager.SetProgress;
                var responseResult = await request.Upload(args.FilePath, folderId);

                if (responseResult is CancelResponse)
                {
                    return new UploadCanceledResult();
                }

                var resultSucessful = responseResult as ConfirmResponse;
                if (resultSucessful != null)
                {
                    var fileId = resultSucessful.FileId;

                    // Not awaited, so the result below is returned without waiting for the
                    // preview; preview failures are only logged.
                    CreateFilePreviewAsync(args.FilePath, fileId);

                    var link = new Uri(GarsatraConstants.BaseDomain + "/file/" + fileId);
                    var linkType = GetLinkType?.Invoke();
                    if (linkType != null)
                        switch (linkType.Value)
                        {
                            case GarsatraLinkType.UrlPage:
                                return new UploadSuccessResult(link.AbsoluteUri);
                            case GarsatraLinkType.UrlDirect:
                                var directLink = new Uri(GarsatraConstants.BaseDomain + "/direct/" + fileId);
                                return new UploadSuccessResult(link.AbsoluteUri, directLink.AbsoluteUri);
                        }
                    // Reached only when linkType is null or unhandled; the catch below turns this
                    // into a failed result.
                    throw new ArgumentOutOfRangeException(nameof(linkType), linkType, "");
                }

                NotificationManager.ShowSimpleText(LanguageManager.Instance.Notify_FileUploadFail,
                    null, 3000);
                // Any response that is neither cancel nor confirm is cast to ErrorResponse to pass
                // its code on; a response of another type makes the cast throw, and the catch
                // below handles it.
                return new UploadFailResult(((API.Methods.ErrorResponse)responseResult).Code);
            }
            catch (Exception e)
            {
                // Every exception from the upload ends here: it is logged, its message is shown to
                // the user, and a plain failure is returned.
                LogManager.WriteExceptionToLog(e);
                NotificationManager.ShowSimpleText(e.Message, null, 3000);
                return new UploadFailResult();
            }
            finally
            {
                request.UploadPercent -= ProgressManager.SetProgress;
            }
        }

        /// <summary>
        /// Used as the button handler of the limit alerts; it opens the payment page in the
        /// system's default handler.
        /// </summary>
        private void UpgradeAction(object sender, RoutedEventArgs e)
        {
            Process.Start("https://filehost.example/pay");
        }

        public override void CancelUploadFile()
        {
            // A static call, not tied to the facade instance created inside UploadFile.
            MultipartUploadFacade.ThrowCancelException();
        }

        public static void Logout()
        {
            // Clearing the token makes IsAbleToUpload false, so later uploads fail at once.
            Settings.Default.Token = null;
            Settings.Default.UserName = null;
            Settings.Default.Email = null;
        }

        private void CreateFilePreviewAsync(string filePath, string fileId)
        {
            // Runs on the thread pool. Every exception is caught inside the task and only logged,
            // so nothing reaches the caller.
            Task.Run(async () =>
            {
                try
                {
                    var preview = MediaHelper.GetPreview(filePath) as BitmapImage;
                    var previewBytes = MediaHelper.ImageToByteArray(preview);
                    if (preview == null)
                        return;
                    using (var ms = new MemoryStream(previewBytes))
                    {
                        using var sizeImage = new Bitmap(ms);
                        Size size;
                        // Caps the shorter side at 400 and keeps the aspect ratio. For example,
                        // 1200x800 gives a ratio of 0.5 and a size of 600x400. A 300x900 image
                        // keeps its size because its width is already at most 400.
                        if (sizeImage.Width <= sizeImage.Height)
                        {
                            if (sizeImage.Width <= 400)
                                size = new Size(sizeImage.Width, sizeImage.Height);
                            else
                            {
                                var ratio = (double)400 / sizeImage.Width;
                                size = new Size(400, (int)(sizeImage.Height * ratio));
                            }
                        }
                        else if (sizeImage.Height <= 400)
                            size = new Size(sizeImage.Width, sizeImage.Height);
                        else
                        {
                            var ratio = (double)400 / sizeImage.Height;
                            size = new Size((int)(sizeImage.Width * ratio), 400);
                        }

                        // This Bitmap constructor scales the source image to the computed size
                        // before it is encoded as PNG.
                        using (var resImage = new Bitmap(sizeImage, size))
                        {
                            using (var stream = new MemoryStream())
                            {
                                resImage.Save(stream, ImageFormat.Png);
                                var request = new FileAddPreviewRequest();
                                var result = await request.Send(new FileAddPreviewRequestParams
                                {
                                    FileID = fileId,
                                    PreviewBuffer = stream.ToArray(),
                                    Width = resImage.Width,
                                    Height = resImage.Height
                                });
                                // A rejected preview is only logged; the upload result has already
                                // been returned.
                                if (!result.IsSucceded)
                                    LogManager.WriteMessageToLog(nameof(GarsatraUploader),
                                        nameof(CreateFilePreviewAsync),
                                        "failed add preview to file");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogManager.WriteExceptionToLog(e);
                }
            });
        }
    }
}
