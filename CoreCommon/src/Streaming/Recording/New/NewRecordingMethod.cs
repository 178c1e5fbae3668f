/*
 * Init must run first, because it creates the record folder and the recorder that every other call
 * uses. Start names the file after the current time, down to milliseconds, and records into a .tmp
 * file of the same name beside it. Postprocess moves that file to the .mp4 path, and on failure
 * MeasuresOnFail stops recording and deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Core.Video;

namespace Core.Common.Streaming.Recording.New
{
    /// <summary>
    /// Records with the Core.Video engine into a temporary file in the record folder; Postprocess
    /// turns it into the video file.
    /// </summary>
    internal class NewRecordingMethod : IRecordingMethod
    {
        private static readonly int[] FramesPerSecond = { 10, 15, 24, 30 };

        private VideoRecorder _recorder;
        private string _temporaryPath;

        public string FilePath { get; private set; }

        public string FileTitle { get; private set; }

        public string ExtensionWitoutDot => "mp4";

        public string MimeType => "video/mp4";

        public bool Init()
        {
            Directory.CreateDirectory(RecordFolder.GetRecordFolder());
            _recorder = new VideoRecorder();
            return true;
        }

        public IEnumerable<AudioDevice> GetCaptureDevices()
        {
            return _recorder.GetAudioDevices().Where(r => r.isReady);
        }

        /// <summary>
        /// The frame rate index picks 10, 15, 24 or 30 frames a second; a source without an id
        /// records no sound.
        /// </summary>
        public bool Start(Int32Rect area, AudioDevice source1, AudioDevice source2, short qualityIndex, short fpsIndex)
        {
            FileTitle = "Video " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff");
            FilePath = Path.Combine(RecordFolder.GetRecordFolder(), FileTitle + "." + ExtensionWitoutDot);
            _temporaryPath = Path.ChangeExtension(FilePath, "tmp");
            // An out-of-range index is clamped instead of throwing: -1 gives 10, 2 gives 24 and 9
            // gives 30 frames a second.
            var fps = FramesPerSecond[Math.Max(0, Math.Min(fpsIndex, FramesPerSecond.Length - 1))];
            // Missing sources and sources without an id are dropped, so two such sources pass an
            // empty array.
            var audio = new[] { source1?.id, source2?.id }.Where(r => r != null).ToArray();
            _recorder.Start(_temporaryPath, area.X, area.Y, area.Width, area.Height, fps, qualityIndex, audio);
            return true;
        }

        public void Stop()
        {
            _recorder.Stop();
        }

        public void Pause()
        {
            _recorder.Pause();
        }

        public void Resume()
        {
            _recorder.Resume();
        }

        public void Postprocess()
        {
            File.Move(_temporaryPath, FilePath);
            // Clearing the path means RemoveTemporaryFiles no longer deletes anything for this
            // recording.
            _temporaryPath = null;
        }

        public void MeasuresOnFail()
        {
            // The null check lets this run even when Init never created the recorder.
            _recorder?.Stop();
            RemoveTemporaryFiles();
        }

        public void RemoveTemporaryFiles()
        {
            if (_temporaryPath != null && File.Exists(_temporaryPath))
            {
                File.Delete(_temporaryPath);
            }
        }

        /// <summary>
        /// This stops the recorder without touching the temporary file, which RemoveTemporaryFiles
        /// deletes.
        /// </summary>
        public void Dispose()
        {
            _recorder?.Stop();
        }
    }
}
