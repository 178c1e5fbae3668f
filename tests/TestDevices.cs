using System;
using System.IO;
using Core.Video;

namespace Tests
{
    /// <summary>
    /// Points the recording engine at a device list of this test run instead of ALSA's: a card with
    /// playback and capture, a playback-only device and a capture-only card.
    /// </summary>
    internal static class TestDevices
    {
        public const string CaptureId = "pcmC1D0c";

        private static readonly Lazy<string> DeviceList = new Lazy<string>(() =>
        {
            var path = Path.Combine(Path.GetTempPath(), "tests-pcm-" + Guid.NewGuid().ToString("N"));
            File.WriteAllLines(path, new[]
            {
                "00-00: ALC892 Analog : ALC892 Analog : playback 1 : capture 1",
                "00-01: ALC892 Digital : ALC892 Digital : playback 1",
                "01-00: USB Audio : USB Audio : capture 1"
            });
            Environment.SetEnvironmentVariable(VideoRecorder.DeviceListVariable, path);
            return path;
        });

        public static void Use()
        {
            _ = DeviceList.Value;
        }
    }
}
