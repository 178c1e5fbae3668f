/*
 * Tests how UploadTask prepares what it uploads. A single file is handed over in place; a folder
 * or a list of paths is packed into one temporary zip that Dispose deletes; a missing path cancels
 * the task so its command never runs. Process wraps an action in a MainCommand subclass, gives it
 * to the task and waits on CommandFinished, so each test can read task.FilePath while the task is
 * working.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Common;
using Core.Data.Commands;
using Xunit;

namespace Tests
{
    public class UploadTaskTests
    {
        /// <summary>
        /// Runs the given action as the command's work, which lets a test look at the file the task
        /// prepared.
        /// </summary>
        private sealed class TestCommand : MainCommand
        {
            private readonly Action _action;

            public TestCommand(Action action)
            {
                _action = action;
            }

            protected override void ImplementCommand()
            {
                _action();
            }
        }

        /// <summary>
        /// Hands the task a command running the action; true when the command ran within the time.
        /// </summary>
        private static bool Process(UploadTask task, Action action, int milliseconds = 10000)
        {
            var finished = new ManualResetEventSlim();
            var command = new TestCommand(action);
            // The handler is attached before Process so a command that finishes quickly is not
            // missed. Wait returns false if the time runs out.
            command.CommandFinished += (sender, args) => finished.Set();
            task.Process(command);
            return finished.Wait(milliseconds);
        }

        [Fact]
        public async Task OneFileIsUploadedInPlace()
        {
            var file = TestFiles.Create("shot.png", 3000);
            byte[] seen = null;
            using (var task = new UploadTask(file))
            {
                await task.Initialization;
                // A single file is not copied or packed; the task uses its original path.
                Assert.Equal(file, task.FilePath);
                Assert.True(Process(task, () => seen = File.ReadAllBytes(task.FilePath)));
            }
            Assert.Equal(File.ReadAllBytes(file), seen);
            // Disposing the task leaves the user's own file in place.
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void AFolderOrSeveralPathsGoAsOneZipThatDisposeDeletes()
        {
            var first = TestFiles.Create("a.png", 1000);
            var folder = Path.GetDirectoryName(first);
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");
            var other = TestFiles.Create("c.jpg", 500);
            var name = Path.GetFileName(folder);

            // For one folder, the entry paths are relative to that folder and use forward slashes.
            AssertZip(new UploadTask(folder), "a.png", "sub/b.txt");
            // When several paths are given, a folder keeps its own name as a prefix and a file
            // sits at the root of the zip.
            AssertZip(new UploadTask(new List<string> { folder, other }), name + "/a.png", name + "/sub/b.txt", "c.jpg");
        }

        private static void AssertZip(UploadTask task, params string[] expected)
        {
            string[] entries = null;
            using (task)
            {
                Assert.True(Process(task, () =>
                {
                    using (var zip = ZipFile.OpenRead(task.FilePath))
                    {
                        entries = zip.Entries.Select(r => r.FullName).ToArray();
                    }
                }));
            }
            // Entry order is not compared, only the set of names.
            Assert.Equal(expected.OrderBy(r => r), entries.OrderBy(r => r));
            // FilePath still names the zip after disposal, which has deleted it.
            Assert.False(File.Exists(task.FilePath));
        }

        [Fact]
        public async Task AMissingPathCancelsTheUploadInsteadOfRunningIt()
        {
            var file = TestFiles.Create("a.png", 100);
            var ran = false;
            string zip;
            using (var task = new UploadTask(new List<string> { file, file + ".missing" }))
            {
                // The zip path is known before Initialization completes, so it can be checked for
                // deletion afterwards.
                zip = task.FilePath;
                await task.Initialization;
                // One missing path is enough to cancel the whole task.
                Assert.True(task.Token.IsCancellationRequested);
                // A short wait is enough because the command is expected never to finish.
                Assert.False(Process(task, () => ran = true, 1000));
            }
            Assert.False(ran);
            Assert.False(File.Exists(zip));
        }
    }
}
