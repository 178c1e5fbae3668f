// Stands in for VideoRecorder of the program's screen and audio recording engine Core.Video (not
// served by any registry). Sound devices come from ALSA's device list; a recording writes the output
// file it is given, one frame record per frame, nothing while paused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Core.Video
{
    public class VideoRecorder
    {
        /// <summary>
        /// Names another file to read the device list from instead of ALSA's.
        /// </summary>
        public const string DeviceListVariable = "CORE_VIDEO_ALSA_PCM";

        private const string AlsaDeviceList = "/proc/asound/pcm";

        private readonly object _lock = new object();
        private FileStream _output;
        private Timer _timer;
        private bool _isPaused;
        private long _frame;

        public bool IsRecording
        {
            get
            {
                lock (_lock)
                {
                    return _output != null;
                }
            }
        }

        /// <summary>
        /// Every device ALSA lists, e.g. "00-00: name : desc : playback 1 : capture 1" gives a render
        /// device pcmC0D0p and a capture device pcmC0D0c; no list gives no device.
        /// </summary>
        public List<AudioDevice> GetAudioDevices()
        {
            var devices = new List<AudioDevice>();
            var path = Environment.GetEnvironmentVariable(DeviceListVariable);
            if (string.IsNullOrEmpty(path))
            {
                path = AlsaDeviceList;
            }
            if (!File.Exists(path))
            {
                return devices;
            }
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split(':');
                var numbers = parts[0].Split('-');
                if (parts.Length < 3 || numbers.Length != 2
                    || !int.TryParse(numbers[0], out var card) || !int.TryParse(numbers[1], out var device))
                {
                    continue;
                }
                for (var i = 3; i < parts.Length; i++)
                {
                    var kind = parts[i].Trim();
                    var isRender = kind.StartsWith("playback");
                    if (isRender || kind.StartsWith("capture"))
                    {
                        devices.Add(new AudioDevice
                        {
                            id = $"pcmC{card}D{device}{(isRender ? 'p' : 'c')}",
                            name = parts[1].Trim(),
                            isRender = isRender,
                            isReady = true
                        });
                    }
                }
            }
            return devices;
        }

        /// <summary>
        /// Starts writing the area's frames to the output file at the given rate.
        /// </summary>
        public void Start(string outputPath, int x, int y, int width, int height, int framesPerSecond, int quality, params string[] audioDeviceIds)
        {
            if (width <= 0 || height <= 0 || framesPerSecond <= 0)
            {
                throw new ArgumentException("The area and the frame rate must be positive.");
            }
            lock (_lock)
            {
                if (_output != null)
                {
                    throw new InvalidOperationException("A recording is running.");
                }
                _output = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.Read);
                _isPaused = false;
                _frame = 0;
                Write($"capture {x},{y} {width}x{height} {framesPerSecond} fps quality {quality} audio {string.Join(",", audioDeviceIds)}\n");
                var interval = 1000 / framesPerSecond;
                _timer = new Timer(state => WriteFrame(), null, 0, interval);
            }
        }

        public void Pause()
        {
            lock (_lock)
            {
                _isPaused = true;
            }
        }

        public void Resume()
        {
            lock (_lock)
            {
                _isPaused = false;
            }
        }

        /// <summary>
        /// Ends the recording and closes the output file; does nothing when none runs.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
                _output?.Dispose();
                _output = null;
            }
        }

        private void WriteFrame()
        {
            lock (_lock)
            {
                if (_output != null && !_isPaused)
                {
                    Write($"frame {_frame++} {DateTime.UtcNow:O}\n");
                }
            }
        }

        private void Write(string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            _output.Write(bytes, 0, bytes.Length);
            _output.Flush();
        }
    }
}
