/*
 * Checks three parts of recording. The facade records from a test capture device into a file in
 * the record folder, and that file outlives the facade. Cleaning the record folder removes only
 * files older than seven days. A language change rebuilds the audio device list and resets a saved
 * source that is no longer listed. The device tests call TestDevices.Use first so that the capture
 * device with TestDevices.CaptureId is present. They share the static Settings.Default and
 * HardwareHelper state, so each change is undone or checked in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Core.Common.Helpers;
using Core.Common.Language;
using Core.Common.Properties;
using Core.Common.Streaming;
using Core.Common.Streaming.Recording;
using Xunit;

namespace Tests
{
    public class RecordingTests
    {
        [Fact]
        public void TheFacadeRecordsPausesResumesAndLeavesItsFile()
        {
            TestDevices.Use();
            string path;
            using (var facade = new RecordingFacade())
            {
                Assert.True(facade.Init());
                var devices = facade.GetCaptureDevices();
                // The first entry is the "no sound" choice, whose name comes from the current
                // language.
                Assert.Equal(LanguageManager.Instance.Video_NoSound, devices[0].name);
                var microphone = devices.Single(r => r.id == TestDevices.CaptureId);

                Assert.True(facade.Start(new Int32Rect(0, 0, 320, 240), microphone, null, 1, 3));
                // The sleeps before and after the pause give the capture time to produce data, so
                // Process has something to build the final file from.
                Thread.Sleep(200);
                Assert.True(facade.Pause());
                Assert.True(facade.Resume());
                Thread.Sleep(200);
                // The order is Stop, then Process, which must report success, and only then
                // RemoveTemporaryFiles; the file at FilePath has to survive that removal.
                facade.Stop();
                Assert.True(facade.Process());
                facade.RemoveTemporaryFiles();

                // The path is kept so the file can be checked after the facade is disposed, which
                // shows that disposing leaves the finished recording in place.
                path = facade.FilePath;
                Assert.Equal(RecordFolder.GetRecordFolder(), Path.GetDirectoryName(path));
                Assert.Equal("." + facade.ExtensionWitoutDot, Path.GetExtension(path));
            }
            Assert.True(new FileInfo(path).Length > 0);
            // The test removes its own recording so the record folder is left as it was.
            File.Delete(path);
        }

        [Fact]
        public void CleaningTheRecordFolderDeletesOnlyFilesOlderThanSevenDays()
        {
            var folder = RecordFolder.GetRecordFolder();
            // The folder may not exist yet on a fresh machine. The GUID names keep both test files
            // apart from real recordings.
            Directory.CreateDirectory(folder);
            var old = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".mp4");
            var recent = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".mp4");
            // Ages of 8 and 6 days sit one day on each side of the seven-day limit, so the result
            // does not depend on exactly where the cutoff falls.
            Age(old, 8);
            Age(recent, 6);

            RecordFolder.CleanRecordFolder();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            // Only the recent file is still there to remove.
            File.Delete(recent);
        }

        /// <summary>
        /// Mono on Linux takes a file's creation time from the older of its change and write times,
        /// so both are set.
        /// </summary>
        private static void Age(string path, int days)
        {
            // The file must exist before its times can be set; its content does not matter.
            File.WriteAllText(path, "video");
            var time = DateTime.UtcNow.AddDays(-days);
            File.SetCreationTimeUtc(path, time);
            File.SetLastWriteTimeUtc(path, time);
        }

        [Fact]
        public void ALanguageChangeRelistsTheDevicesAndResetsSourcesThatAreGone()
        {
            TestDevices.Use();
            var updates = 0;
            Action onUpdate = () => updates++;
            // The handler counts how many times the device list is rebuilt.
            HardwareHelper.OnAudioDevicesUpdate += onUpdate;
            // Source 1 is set to an id the test devices list, and source 2 to an id they do not
            // list.
            Settings.Default.Video_AudioSource1Id = TestDevices.CaptureId;
            Settings.Default.Video_AudioSource2Id = "pcmC9D0c";
            var language = Settings.Default.Language;
            try
            {
                // Any value other than the current one is a change, so the switch alone must
                // rebuild the list before the assertions below run.
                Settings.Default.Language = language == "en" ? "en-GB" : "en";
            }
            finally
            {
                // The handler is removed before the language is restored, so the rebuild caused by
                // restoring is not counted and updates stays at 1.
                HardwareHelper.OnAudioDevicesUpdate -= onUpdate;
                Settings.Default.Language = language;
            }

            Assert.Equal(1, updates);
            var devices = HardwareHelper.AudioDevices;
            Assert.Null(devices[0].id);
            Assert.Equal(LanguageManager.Instance.Video_NoSound, devices[0].name);
            // Exactly one render entry is expected, the system sound, which carries the fixed id
            // "System" and a localized name.
            var system = Assert.Single(devices, r => r.isRender);
            Assert.Equal("System", system.id);
            Assert.Equal(LanguageManager.Instance.Video_DefaultSound, system.name);
            // After the "no sound" entry, the capture devices come in this order.
            Assert.Equal(new[] { "pcmC0D0c", TestDevices.CaptureId }, devices.Skip(1).Where(r => !r.isRender).Select(r => r.id));
            Assert.Equal(TestDevices.CaptureId, Settings.Default.Video_AudioSource1Id);
            // Source 1 is still listed and is kept; source 2 is gone and has been reset to null.
            Assert.Null(Settings.Default.Video_AudioSource2Id);
        }
    }
}
