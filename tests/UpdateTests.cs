/*
 * Tests update checking against a stub server. Each test instance gets its own folder on the stub
 * for the versions list and any files. The constructor points UpdateURL at that folder and clears
 * the remembered quota version. Releases are built from this machine's own OS, .NET, exe and
 * library versions, so only a version raised by Next counts as newer. Check starts
 * UpdateManager.BeginCheckUpdates and waits for the UpdatesCheckFinished event. The tests then
 * cover installing a library only when its hash matches, downloading an exe only when the server
 * quota allows it, and a check that cannot run.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Core.Common.Update;
using Core.Data.Helpers;
using Xunit;

namespace Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// These are the versions this machine reports; every published release is written relative
        /// to them.
        /// </summary>
        private static readonly Version Os = Environment.OSVersion.Version;
        private static readonly Version Net = SystemInfoHelper.GetNetFrameworkVersion();
        private static readonly Version Exe = AssemblyHelper.GetExeVersion;
        private static readonly Version Lib = typeof(UpdateManager).Assembly.GetName().Version;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh folder and cannot
        /// see another test's files.
        /// </summary>
        private readonly string _folder = "/" + Guid.NewGuid().ToString("N") + "/";

        public UpdateTests()
        {
            StubServer.Use();
            Service.Core.Properties.Settings.Default.UpdateURL = "https://updates.stub.test" + _folder + "versions.xml";
            // Clearing the remembered version makes every quota test start by asking the server.
            Core.Common.Properties.Settings.Default.AllowedVersionQuoteForUpdate = "";
        }

        private static Version Next(Version v) => new Version(v.Major, v.Minor, Math.Max(v.Build, 0) + 1, 0);

        /// <summary>
        /// Produces the MD5 as lowercase hex without dashes, which is the form the list carries in
        /// its hash Url elements.
        /// </summary>
        private static string Md5(byte[] data) => BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant();

        private string Publish(string name, byte[] data)
        {
            // The control request makes the stub serve data under this folder; the public URL
            // returned is the one written into the list.
            StubServer.Control("updates-file?path=" + Uri.EscapeDataString(_folder + name), data);
            return "https://updates.stub.test" + _folder + name;
        }

        /// <summary>
        /// One release of the list, the same for both kinds of Windows, for this OS version.
        /// </summary>
        private static string Release(Version net, Version exe, string exeUrl, string exeHash, Version dll, string dllUrl, string dllHash)
        {
            // The release carries this machine's OS major.minor so it matches. Each hash goes in
            // the Url element of ExeHash or DllHash.
            var body = $"<Version>{Os.Major}.{Os.Minor}</Version><NetVersion><Version>{net}</Version></NetVersion>" +
                       $"<ExeVersion><Version>{exe}</Version><Url>{exeUrl}</Url></ExeVersion><ExeHash><Url>{exeHash}</Url></ExeHash>" +
                       $"<DllVersion><Version>{dll}</Version><Url>{dllUrl}</Url></DllVersion><DllHash><Url>{dllHash}</Url></DllHash>";
            return $"<ActualAssemblyInfo><OSVersion><Version1>{body}</Version1><Version2>{body}</Version2></OSVersion></ActualAssemblyInfo>";
        }

        private void PublishList(params string[] releases)
        {
            // The list wraps the given releases in one root element, in the order given.
            Publish("versions.xml", Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ArrayOfActualAssemblyInfo xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                                                           string.Concat(releases) + "</ArrayOfActualAssemblyInfo>"));
        }

        private static async Task<UpdateEventArgs> Check()
        {
            // Results only arrive through the event. The handler is removed in finally so a later
            // check cannot complete this source.
            var finished = new TaskCompletionSource<UpdateEventArgs>();
            EventHandler<UpdateEventArgs> handler = (sender, args) => finished.TrySetResult(args);
            UpdateManager.UpdatesCheckFinished += handler;
            try
            {
                UpdateManager.BeginCheckUpdates();
                // If no result arrives within 30 seconds, the test fails instead of hanging.
                Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(30000)));
                return await finished.Task;
            }
            finally
            {
                UpdateManager.UpdatesCheckFinished -= handler;
            }
        }

        [Fact]
        public async Task NewerLibraryIsInstalledOnlyWithTheRightHash()
        {
            var archive = new MemoryStream();
            // The archive stream is left open because ZipArchive finishes writing on dispose,
            // after which archive.ToArray gives the complete zip.
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry("Core.Common.dll").Open()))
            {
                writer.Write("the new library");
            }
            var name = "lib-" + Guid.NewGuid().ToString("N") + ".zip";
            var url = Publish(name, archive.ToArray());
            // A release for a newer .NET offers a newer exe: this machine must skip it.
            var newerNet = Release(new Version(Net.Major + 1, 0), Next(Exe), url, Md5(archive.ToArray()), Lib, url, Md5(archive.ToArray()));
            // The updated library is expected in a folder named after the new library version,
            // under CommonApplicationData and the app name. It is removed first so
            // IsLibraryUpdated starts out false.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyHelper.GetAppName, Next(Lib).ToString());
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            try
            {
                // In this list the newer library's hash differs from the archive's MD5, so the
                // library is not offered.
                PublishList(newerNet, Release(Net, Exe, url, "", Next(Lib), url, new string('0', 32)));
                var result = await Check();
                Assert.True(result.IsAbleToCheckUpdates);
                Assert.False(result.IsLibraryReadyToUpdate);

                // With the matching hash the newer library becomes ready. The exe in this release
                // has the current version, so it is not ready.
                PublishList(newerNet, Release(Net, Exe, url, "", Next(Lib), url, Md5(archive.ToArray())));
                result = await Check();
                Assert.True(result.IsAbleToCheckUpdates);
                Assert.False(result.IsExeReadyToUpdate);
                Assert.True(result.IsLibraryReadyToUpdate);
                Assert.False(LibraryUpdater.IsLibraryUpdated());

                // UpdateDll puts the zip's entry into the version folder, and the check below
                // reads it back.
                Assert.True(LibraryUpdater.UpdateDll());
                Assert.True(LibraryUpdater.IsLibraryUpdated());
                Assert.Equal("the new library", File.ReadAllText(Path.Combine(folder, "Core.Common.dll")));
            }
            finally
            {
                // The downloaded archive ends up in the temp folder under its published name.
                File.Delete(Path.GetTempPath() + name);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task NewerExeIsDownloadedOnceTheQuotaAllowsIt()
        {
            // Random bytes make sure the installer that arrives was really fetched from the stub.
            var installer = new byte[50000];
            new Random().NextBytes(installer);
            var name = "setup-" + Guid.NewGuid().ToString("N") + ".msi";
            var url = Publish(name, installer);
            var version = Next(Exe).ToString();
            PublishList(Release(Net, Next(Exe), url, Md5(installer), Lib, url, ""));
            // A quota of 0 for the new version blocks the download, so no installer reaches the
            // temp folder.
            StubServer.Control($"updates-quota?version={version}&count=0", new byte[0]);
            try
            {
                var result = await Check();
                Assert.True(result.IsAbleToCheckUpdates);
                Assert.False(result.IsExeReadyToUpdate);
                Assert.False(File.Exists(Path.GetTempPath() + name));

                // With a quota of 1, the installer is downloaded byte for byte and its version is
                // stored as the allowed one.
                StubServer.Control($"updates-quota?version={version}&count=1", new byte[0]);
                Assert.True((await Check()).IsExeReadyToUpdate);
                Assert.Equal(installer, File.ReadAllBytes(Path.GetTempPath() + name));
                Assert.Equal(version, Core.Common.Properties.Settings.Default.AllowedVersionQuoteForUpdate);

                // The quota is used up now; the allowed version is remembered and not asked again.
                Assert.True((await Check()).IsExeReadyToUpdate);
            }
            finally
            {
                File.Delete(Path.GetTempPath() + name);
            }
        }

        [Fact]
        public async Task NoListOrNoServerMeansNoCheck()
        {
            Service.Core.Properties.Settings.Default.UpdateURL = "";
            // With no list address, the result reports that no check could be made.
            Assert.False((await Check()).IsAbleToCheckUpdates);

            Service.Core.Properties.Settings.Default.UpdateURL = "https://unreachable.stub.test/versions.xml";
            // An address that cannot be reached gives the same result instead of an error.
            Assert.False((await Check()).IsAbleToCheckUpdates);
        }
    }
}
