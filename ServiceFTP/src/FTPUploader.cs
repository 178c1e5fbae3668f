/*
 * Uploads a local file to an FTP server described by the application settings and returns a URL
 * built from a configured base URL. UploadFile decrypts the stored password and, when overwriting
 * is off, lists the target directory so the name can be changed to avoid a clash. It then builds
 * the full ftp URI, streams the file and logs success. Failures are logged and turned into a
 * failure result instead of being thrown. CheckConnection sends a print-working-directory request
 * and reports only whether a response arrived. The private constructor makes Instance the only
 * object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Core.Data.Logger;
using Service.Core;
using Service.Core.Helpers;
using Service.Core.Interfaces;
using Service.FTP.Properties;
// ReSharper disable RedundantBoolCompare // true != null doesn't work

namespace Service.FTP
{
    public sealed class FTPUploader : Uploader, ICheckableConnection
    {
        /// <summary>
        /// Single shared uploader; callers use this instead of constructing one.
        /// </summary>
        public static readonly FTPUploader Instance = new FTPUploader();

        /// <summary>
        /// Timeouts are in milliseconds, as FtpWebRequest.Timeout expects.
        /// </summary>
        private const int CheckTimeout = 3000;
        private const int UploadTimeout = 20000;
        /// <summary>
        /// Forward slash used to join FTP folder and file names, independent of the local file
        /// system's main separator.
        /// </summary>
        public static readonly string PathSeparator = Path.AltDirectorySeparatorChar.ToString();

        private FTPUploader() { }

        #region Override methods

        public override async Task<UploadResult> UploadFile(UploadParameters args)
        {
            try
            {
                var filename = UploaderHelper.PrepareFileName(Path.GetFileName(args.FilePath));

                //Create credential
                var credential = new NetworkCredential(Settings.Default.UserName, CryptoHelper.Decrypt(Settings.Default.Password, nameof(UploadFile)));

                //Fetch file list

                //Check If directory already contain file with given name. If "Overwrite file" disabled

                if (Settings.Default.IsOverwrite == false)
                {
                    var uri = new UriBuilder("ftp", Settings.Default.Host, Settings.Default.Port);
                    var uriString = uri.Uri.AbsoluteUri + Settings.Default.Directory;

                    // Passive mode for the listing comes from settings, the same as for the
                    // upload.
                    var files = await ListDir(new Uri(uriString), credential);

                    // The name chosen here is used both for the upload path and for the returned
                    // URL, so they stay consistent.
                    filename = UploaderHelper.GetNewFileName(filename, files);
                }

                // Unlike the listing URI, this path gets a leading '/' and a trailing separator on
                // the folder before the file name.
                var fullFileUri = FormatFTPWithPath(Settings.Default.Host, Settings.Default.Port, Settings.Default.Directory, filename);

                //Upload
                await UploadFileToFtp(fullFileUri, credential, Settings.Default.IsPassiveMode, args.FilePath);

                //Return result
                var fileUrl = UploaderHelper.FormatBaseUrl(Settings.Default.BaseUrl, filename);

                LogManager.WriteMessageToLog(nameof(FTPUploader), nameof(UploadFile), "FTP uploader: upload success");

                return new UploadSuccessResult(fileUrl);
            }
            catch (WebException exception)
            {
                // Reads the server's response body so the log shows the FTP reply text.
                string response;
                try
                {
                    using (var stream = exception.Response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            response = reader.ReadToEnd();
                        }
                    }
                }
                catch
                {
                    // If the exception carries no response, or reading it fails, an empty string
                    // is logged instead of masking the original error.
                    response = "";
                }

                LogManager.WriteExceptionToLog(exception, response);

                return new UploadFailResult();
            }
            catch (Exception exception)
            {
                LogManager.WriteExceptionToLog(exception, "");

                return new UploadFailResult();
            }
        }


        /// <summary>
        /// No cancellation is performed; a running upload continues until it finishes or times out.
        /// </summary>
        public override void CancelUploadFile() { }

        protected override ApplicationSettingsBase GetServiceSettings => Settings.Default;


        #endregion

        #region Overriden properties

        /// <summary>
        /// Needs both a user name and a non-empty decrypted password; the password is decrypted
        /// again on every read.
        /// </summary>
        public override bool IsAbleToUpload => 
            !String.IsNullOrEmpty(Settings.Default.UserName)&&!String.IsNullOrEmpty(CryptoHelper.Decrypt(Settings.Default.Password, nameof (IsAbleToUpload)));

        /// <summary>
        /// Availability is governed by the FTP storage license flag.
        /// </summary>
        public override bool IsRestricted => !LicenseHelper.StorageFtp;

        public override string ServiceName => "FTP";

        #endregion

        #region Connection state

        public override async Task<bool> CheckConnection()
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(
                    FormatFTPUri(Settings.Default.Host, Settings.Default.Port, Settings.Default.Directory));
                request.Credentials = new NetworkCredential(Settings.Default.UserName, CryptoHelper.Decrypt(Settings.Default.Password, nameof(CheckConnection)));
                request.KeepAlive = false;
                request.UsePassive = Settings.Default.IsPassiveMode;
                request.UseBinary = true;
                // PWD is a cheap command that only proves login and directory access succeed.
                request.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
                request.ContentLength = 0;
                request.Timeout = CheckTimeout;

                // The response is disposed at once; only reaching it matters.
                using (await request.GetResponseAsync())
                {
                    return true;
                }
            }
            catch
            {
                // Any failure, including timeout, bad credentials or an unreachable host, is
                // reported as false.
                return false;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Example: folder "in", file "a.txt" gives path "/in/a.txt"; an empty folder gives
        /// "/a.txt".
        /// </summary>
        private static Uri FormatFTPWithPath(string host, ushort port, string folder, string filenameWithExtension)
        {
            var uriBuilder = new UriBuilder("ftp", host, port)
            {
                Path = '/' + PrepareFTPFolder(folder) + filenameWithExtension
            };

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Whitespace-only folders map to the root; "in/" is kept and "in" becomes "in/".
        /// </summary>
        private static string PrepareFTPFolder(string parFolder)
        {
            if (String.IsNullOrWhiteSpace(parFolder))
            {
                return String.Empty;
            }

            if (parFolder.EndsWith(PathSeparator))
            {
                return parFolder;
            }

            return parFolder + PathSeparator;
        }

        public static Uri FormatFTPUri(string host, int port, string folder)
        {
            var uriBuilder = new UriBuilder("ftp", host, port);

            // Only the exact empty string skips the path; null or whitespace still reaches
            // PrepareFTPFolder, which returns an empty string for them.
            if (folder != String.Empty)
            {
                uriBuilder.Path = PrepareFTPFolder(folder);
            }

            return uriBuilder.Uri;
        }

        private static async Task UploadFileToFtp(Uri requestUri, ICredentials credentials, bool isPassiveMode,
            string filePath)
        {
            //Create connection request
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(requestUri);
            request.Credentials = credentials;
            request.KeepAlive = false;
            request.UsePassive = isPassiveMode;
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.UseBinary = true;
            request.Timeout = UploadTimeout;

            //Set content length
            FileInfo fileInfo = new FileInfo(filePath);
            // Content length is set from the file size before the request stream is opened.
            request.ContentLength = fileInfo.Length;

            //Upload file
            byte[] buffer = new byte[1024];

            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    int bytesRead;

                    // Copies in 1 KB chunks until Read returns 0 at end of file.
                    while ((bytesRead = fileStream.Read(buffer, 0, 1024)) > 0)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a name-list request and collects one name per line into a set, so duplicate names
        /// appear once.
        /// </summary>
        private static async Task<HashSet<string>> ListDir(Uri uri, ICredentials credentials)
        {
            FtpWebRequest webRequest = (FtpWebRequest)WebRequest.Create(uri);
            webRequest.Credentials = credentials;
            webRequest.UsePassive = Settings.Default.IsPassiveMode;
            webRequest.Method = WebRequestMethods.Ftp.ListDirectory;

            using (WebResponse webResponse = await webRequest.GetResponseAsync())
            {
                using (Stream stream = webResponse.GetResponseStream())
                {
                    // Returns null, not an empty set, when the response has no stream.
                    if (stream == null) return null;
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        var names = new HashSet<string>();

                        var name = await reader.ReadLineAsync();
                        // Reading stops at the end of the stream or at the first empty line.
                        while (!String.IsNullOrEmpty(name))
                        {
                            names.Add(name);
                            name = await reader.ReadLineAsync();
                        }

                        return names;
                    }
                }
            }
        }

        #endregion

    }
}
