/*
 * Uploads a local file into the Dropbox folder chosen in Settings and builds the links returned
 * for it. The single Instance reads the token and directory that DropboxService stores. UploadFile
 * creates a client for each call and uploads with auto-rename. It then picks the extra link from
 * the caller-supplied GetLinkType delegate, using GetSharedLink for public links and
 * MakeDirectLink to turn a shared page link into a direct one. Any failure is logged and reported
 * as UploadFailResult rather than thrown.
 */
using Core.Data.Helpers;
using Core.Data.Logger;
using Dropbox.Api;
using Dropbox.Api.Files;
using Service.Core;
using Service.Core.Helpers;
using Service.Dropbox.Entities;
using Service.Dropbox.Properties;
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Service.Dropbox
{
    /// <summary>
    /// Класс для работы с API Dropbox.
    /// </summary>
    public sealed class DropboxUploader : Uploader
    {
        /// <summary>
        /// The only instance, because the constructor is private.
        /// </summary>
        public static readonly DropboxUploader Instance = new DropboxUploader();

        /// <summary>
        /// Тип выдаваемой ссылки после загрузки.
        /// </summary>
        public static Func<LinkType> GetLinkType;

        private DropboxUploader() { }

        /// <summary>
        /// Uploading is allowed as soon as a token is stored; Login sets the token and Logout
        /// clears it.
        /// </summary>
        public override bool IsAbleToUpload => !string.IsNullOrEmpty(Settings.Default.AccessToken);

        public override bool IsRestricted => !string.IsNullOrEmpty(Settings.Default.AccessToken);

        public override string ServiceName => "Dropbox";

        /// <summary>
        /// Gives the base class the Settings instance that holds the token and the directory.
        /// </summary>
        protected override ApplicationSettingsBase GetServiceSettings => Settings.Default;

        /// <summary>
        /// Загрузка файла на сервер.<br/>
        /// <a href="https://www.dropbox.com/developers/documentation/http/documentation#files-upload">Документация API</a>.
        /// </summary>
        public override async Task<UploadResult> UploadFile(UploadParameters args)
        {
            try
            {
                // The name comes from the local path, goes through PrepareFileName and then has
                // emoji removed before it becomes part of the remote path.
                var fileName = StringHelper.RemoveEmoji(GetFileName(args.FilePath));

                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(10) })
                {
                    // Same setup as DropboxService.ListDirectory: a 10-minute timeout, the app
                    // name as user agent and 1 as the retry count.
                    var config = new DropboxClientConfig(AssemblyHelper.GetAppName, 1)
                    {
                        HttpClient = httpClient
                    };

                    using (var dbClient = new DropboxClient(Settings.Default.AccessToken, config))
                    {
                        // The whole file is read into memory before the upload starts.
                        using (var mem = new MemoryStream(File.ReadAllBytes(args.FilePath)))
                        {
                            // With an empty Directory the path is "/name"; with "/shots" it is
                            // "/shots/name".
                            var path = $"{Settings.Default.Directory}/{fileName}";

                            var response = await dbClient.Files.UploadAsync(
                                path,
                                WriteMode.Add.Instance, // Не перезаписывать существующий файл при совпадении названия
                                true, // Переименовывать файл при конфликте названий
                                body: mem
                            );

                            // Add mode with autorename turns a name clash into a renamed file, so
                            // the path actually stored is read back from the response.
                            path = response.PathDisplay;

                            // EscapeDataString also escapes slashes; for example, "/shots/a b.png"
                            // becomes "%2Fshots%2Fa%20b.png", which is appended to the preview
                            // prefix.
                            var fileNameEscape = Uri.EscapeDataString(path);
                            var url = $"https://www.dropbox.com/preview{fileNameEscape}";
                            // If the delegate is unset, linkType is null.
                            var linkType = GetLinkType?.Invoke();

                            if (linkType.HasValue)
                            {
                                switch (linkType.Value)
                                {
                                    case LinkType.PublicUrlPage:
                                        // The shared page link, or null if GetSharedLink failed,
                                        // goes in as the second link next to the preview url.
                                        var publicUrlPage = await dbClient.GetSharedLink(path);

                                        return new UploadSuccessResult(url, publicUrlPage);
                                    case LinkType.PublicUrlDirect:
                                        // A null shared link passes through MakeDirectLink
                                        // unchanged.
                                        var publicUrlDirect = MakeDirectLink(await dbClient.GetSharedLink(path));

                                        return new UploadSuccessResult(url, publicUrlDirect);
                                    case LinkType.PrivateUrlPage:
                                        // A private page gets only the preview url.
                                        return new UploadSuccessResult(url);
                                }
                            }

                            // A null link type or PrivateUrlDirect ends up here, and the catch
                            // below turns the exception into UploadFailResult.
                            throw new ArgumentOutOfRangeException(nameof(linkType), linkType, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog(ex);

                return new UploadFailResult();
            }
        }

        /// <summary>
        /// Makes no network call; it only reports whether a token is stored.
        /// </summary>
        public override Task<bool> CheckConnection() => Task.FromResult(IsAbleToUpload);

        /// <summary>
        /// The body is empty, so a running upload is not interrupted.
        /// </summary>
        public override void CancelUploadFile() { }

        private static string GetFileName(string filePath)
        {
            return UploaderHelper.PrepareFileName(Path.GetFileName(filePath));
        }

        /// <summary>
        /// Метод для создания прямой ссылки из публичной.
        /// </summary>
        /// <param name="url">Публичная ссылка.</param>
        /// <returns>Прямая ссылка.</returns>
        private static string MakeDirectLink(string url)
        {
            const string oldEnd = @"?dl=0";
            const string newEnd = @"";
            const string domen = @"https://www.dropbox.com";
            const string newDomen = @"https://dl.dropboxusercontent.com";

            // Only the last "?dl=0" is removed; a link without it, or no link, is returned
            // unchanged, with the domain not swapped.
            var end = url?.LastIndexOf(oldEnd, StringComparison.Ordinal) ?? -1;

            if (end == -1)
            {
                return url;
            }

            return url.Remove(end, oldEnd.Length).Insert(end, newEnd).Replace(domen, newDomen);
        }
    }
}
