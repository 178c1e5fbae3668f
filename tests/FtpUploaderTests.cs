/*
 * Tests the FTP uploader against a live server whose host, ports and credentials come from
 * environment variables with local defaults. UseServer writes a fresh directory name and every
 * connection setting into the shared Settings.Default, and the tests create that directory and
 * read files back with the framework's own FTP client, apart from the uploader. Together they
 * cover renaming on a clash, overwriting, active mode, a file held open by another reader, a wrong
 * password and the URI helper.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Core.Data.Helpers;
using Service.Core;
using Service.FTP;
using Service.FTP.Properties;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs against the FTP servers that tests/run starts on this machine.
    /// </summary>
    public class FtpUploaderTests
    {
        private static readonly string Host = Environment.GetEnvironmentVariable("FTP_HOST") ?? "127.0.0.1";
        /// <summary>
        /// A value that is not a number makes ushort.Parse throw when the class is first used,
        /// which fails every test in it.
        /// </summary>
        private static readonly ushort Port = ushort.Parse(Environment.GetEnvironmentVariable("FTP_PORT") ?? "2121");
        private static readonly ushort ActivePort = ushort.Parse(Environment.GetEnvironmentVariable("FTP_ACTIVE_PORT") ?? "2122");
        private static readonly string User = Environment.GetEnvironmentVariable("FTP_USER") ?? "ftptest";
        private static readonly string Password = Environment.GetEnvironmentVariable("FTP_PASSWORD") ?? "ftpsecret";

        private static string UseServer(string password, bool isOverwrite)
        {
            // An eight-character random directory keeps each test's files apart on the shared
            // server.
            var directory = "up" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Settings.Default.Host = Host;
            Settings.Default.Port = Port;
            Settings.Default.UserName = User;
            // The settings hold the password in its encrypted form.
            Settings.Default.Password = CryptoHelper.Encrypt(password);
            Settings.Default.Directory = directory;
            Settings.Default.IsOverwrite = isOverwrite;
            Settings.Default.IsPassiveMode = true;
            // Result URLs are built from this base plus the stored file name, as the asserts below
            // show, so the base only has to match those asserts.
            Settings.Default.BaseUrl = "https://files.example/" + directory;
            return directory;
        }

        private static byte[] Download(string directory, string name)
        {
            using (var client = new WebClient { Credentials = new NetworkCredential(User, Password) })
            {
                return client.DownloadData($"ftp://{Host}:{Port}/{directory}/{name}");
            }
        }

        private static void MakeDirectory(string directory)
        {
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{Host}:{Port}/{directory}");
            request.Credentials = new NetworkCredential(User, Password);
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            using (request.GetResponse()) { }
        }

        [Fact]
        public async Task UploadPutsTheBytesOnTheServerAndRenamesOnAClash()
        {
            var directory = UseServer(Password, false);
            // The directory is made first through a separate request, before the uploader runs.
            MakeDirectory(directory);
            var file = TestFiles.Create("shot one.png", 2500);

            var first = Assert.IsType<UploadSuccessResult>(await FTPUploader.Instance.UploadFile(new UploadParameters(file)));
            // The same file is uploaded twice with overwrite off: the space becomes an underscore,
            // and the second copy gets _1 before its extension.
            var second = Assert.IsType<UploadSuccessResult>(await FTPUploader.Instance.UploadFile(new UploadParameters(file)));

            Assert.Equal($"https://files.example/{directory}/shot_one.png", first.Url);
            Assert.Equal($"https://files.example/{directory}/shot_one_1.png", second.Url);
            Assert.Equal(File.ReadAllBytes(file), Download(directory, "shot_one.png"));
            Assert.Equal(File.ReadAllBytes(file), Download(directory, "shot_one_1.png"));
        }

        [Fact]
        public async Task WithPassiveModeOffTheListingAndUploadUseActiveMode()
        {
            var directory = UseServer(Password, false);
            MakeDirectory(directory);
            // The test switches to the server on ActivePort at the same time as it turns passive
            // mode off.
            Settings.Default.Port = ActivePort;
            Settings.Default.IsPassiveMode = false;
            var file = TestFiles.Create("active.png", 900);

            var result = Assert.IsType<UploadSuccessResult>(await FTPUploader.Instance.UploadFile(new UploadParameters(file)));

            Assert.Equal($"https://files.example/{directory}/active.png", result.Url);
            Assert.Equal(File.ReadAllBytes(file), Download(directory, "active.png"));
        }

        [Fact]
        public async Task AFileOpenForReadingElsewhereIsUploaded()
        {
            var directory = UseServer(Password, true);
            MakeDirectory(directory);
            var file = TestFiles.Create("open.png", 700);

            // FileShare.Read lets the uploader open the file for reading while this stream still
            // holds it.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.IsType<UploadSuccessResult>(await FTPUploader.Instance.UploadFile(new UploadParameters(file)));
            }

            Assert.Equal(File.ReadAllBytes(file), Download(directory, "open.png"));
        }

        [Fact]
        public async Task OverwriteKeepsTheName()
        {
            var directory = UseServer(Password, true);
            MakeDirectory(directory);
            var file = TestFiles.Create("a.txt", 10);
            await FTPUploader.Instance.UploadFile(new UploadParameters(file));
            File.WriteAllText(file, "second");

            var result = Assert.IsType<UploadSuccessResult>(await FTPUploader.Instance.UploadFile(new UploadParameters(file)));

            // With overwrite on, the new content replaces the old file under the same name instead
            // of getting a suffix.
            Assert.EndsWith("/a.txt", result.Url);
            Assert.Equal("second", System.Text.Encoding.ASCII.GetString(Download(directory, "a.txt")));
        }

        [Fact]
        public async Task CheckConnectionTellsAGoodPasswordFromAWrongOne()
        {
            UseServer(Password, false);
            // An empty directory means the check only needs a login, not a directory made by the
            // test.
            Settings.Default.Directory = "";
            Assert.True(await FTPUploader.Instance.CheckConnection());

            UseServer("wrong", false);
            Settings.Default.Directory = "";
            Assert.False(await FTPUploader.Instance.CheckConnection());
        }

        [Fact]
        public async Task AWrongPasswordFailsTheUpload()
        {
            UseServer("wrong", true);
            // A wrong password gives an UploadFailResult rather than an exception.
            var result = await FTPUploader.Instance.UploadFile(new UploadParameters(TestFiles.Create("b.txt", 5)));
            Assert.IsType<UploadFailResult>(result);
        }

        [Fact]
        public void FormatFtpUriAddsOneSeparator()
        {
            // The result always ends in exactly one '/': an empty path gives just the root, and a
            // path already ending in '/' is not doubled.
            Assert.Equal("ftp://h:2121/", FTPUploader.FormatFTPUri("h", 2121, "").AbsoluteUri);
            Assert.Equal("ftp://h:2121/a/b/", FTPUploader.FormatFTPUri("h", 2121, "a/b").AbsoluteUri);
            Assert.Equal("ftp://h:2121/a/b/", FTPUploader.FormatFTPUri("h", 2121, "a/b/").AbsoluteUri);
        }
    }
}
