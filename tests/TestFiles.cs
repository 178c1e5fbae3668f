using System;
using System.IO;

namespace Tests
{
    internal static class TestFiles
    {
        /// <summary>
        /// A new file of the given size, with varied bytes, in a folder of its own.
        /// </summary>
        public static string Create(string name, int size)
        {
            var folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
