/*
 * Registers two editors in the registry, one for .png through a ProgID and one for .jpg through a
 * program listed under Applications, and checks that ApplicationInfoHelper finds both and turns
 * each command line into a template with %1 replaced by {0}. It then seeds the settings with one
 * editor whose file does not exist and one that does, and checks that a refresh drops the first,
 * keeps the second as the same object in first place and as default, and adds each found editor
 * once. The finally block removes every key and the folder whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using Core.Common.Entities.Settings;
using Core.Common.Helpers;
using Core.Common.Properties;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Registers editors in Mono's own registry. The helper takes only drive-letter paths, which Mono
    /// reads as relative ones ("Z:" is then a folder in the working directory).
    /// </summary>
    public class ApplicationInfoHelperTests
    {
        private static string CreateEditor(string folder, string name)
        {
            var path = folder + "/" + name + ".exe";
            Directory.CreateDirectory(folder);
            // Writing the file makes it exist on disk, which sets these editors apart from the
            // gone.exe entry below, which has no file.
            File.WriteAllText(path, "editor");
            return path;
        }

        [Fact]
        public void EditorsRegisteredForPngAndJpgAreFoundAndRefreshedIntoTheSettings()
        {
            // Eight hex digits of a GUID make the folder, ProgID and program name unique to this
            // run, so registry entries from other runs cannot match.
            var id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = "Z:/tests-" + id;
            var paint = CreateEditor(folder, "paint");
            var photo = CreateEditor(folder, "photo");
            var progId = "Tests.Paint." + id;
            var application = "photo-" + id + ".exe";
            try
            {
                // .png names a ProgID; .jpg names a bare program registered under Applications.
                using (var key = Registry.ClassesRoot.CreateSubKey(@".png\OpenWithProgids"))
                {
                    key.SetValue(progId, string.Empty);
                }
                using (var key = Registry.ClassesRoot.CreateSubKey(progId + @"\shell\open\command"))
                {
                    // Both the path and %1 are quoted here, and the expected PathToExecute keeps
                    // those quotes with %1 replaced by {0}.
                    key.SetValue(null, $"\"{paint}\" \"%1\"");
                }
                Registry.ClassesRoot.CreateSubKey(@".jpg\OpenWithList\" + application).Dispose();
                using (var key = Registry.ClassesRoot.CreateSubKey(@"Applications\" + application + @"\shell\open\command"))
                {
                    // This command is unquoted and the expected result stays unquoted, so the
                    // helper keeps each command's own quoting.
                    key.SetValue(null, photo + " %1");
                }

                var found = ApplicationInfoHelper.GetExternalEditorCollection();
                var paintInfo = found.AppCollection.Single(r => r.ComponentPath == paint);
                Assert.Equal($"\"{paint}\" \"{{0}}\"", paintInfo.PathToExecute);
                // The name is the file name without its .exe extension.
                Assert.Equal("paint", paintInfo.Name);
                Assert.Equal(photo + " {0}", found.AppCollection.Single(r => r.ComponentPath == photo).PathToExecute);

                var gone = new ApplicationInfo("Gone", "gone \"{0}\"", folder + "/gone.exe");
                var kept = new ApplicationInfo("Kept", $"\"{photo}\" \"{{0}}\"", photo);
                // The path of gone names no file, and gone is also the default, so the refresh has
                // to choose a new default.
                Settings.Default.ExternalEditorCollection = new ApplicationInfoCollection(new[] { gone, kept }, gone);
                ApplicationInfoHelper.RefreshExternalEditorCollection();

                var refreshed = Settings.Default.ExternalEditorCollection;
                Assert.DoesNotContain(refreshed.AppCollection, r => r.ComponentPath == gone.ComponentPath);
                // The same kept object stays first rather than being rebuilt, and it becomes the
                // default once gone is dropped; the photo editor found in the registry is not
                // added a second time because kept already has its path.
                Assert.Same(kept, refreshed.AppCollection[0]);
                Assert.Single(refreshed.AppCollection, r => r.ComponentPath == photo);
                Assert.Single(refreshed.AppCollection, r => r.ComponentPath == paint);
                Assert.Same(kept, refreshed.DefaultApp);
            }
            finally
            {
                // The null-conditional covers a key that was never created, and the false
                // arguments make missing values and trees no error, so cleanup also works after a
                // partial setup.
                using (var key = Registry.ClassesRoot.OpenSubKey(@".png\OpenWithProgids", true))
                {
                    key?.DeleteValue(progId, false);
                }
                Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
                Registry.ClassesRoot.DeleteSubKeyTree(@".jpg\OpenWithList\" + application, false);
                Registry.ClassesRoot.DeleteSubKeyTree(@"Applications\" + application, false);
                Directory.Delete(folder, true);
            }
        }
    }
}
