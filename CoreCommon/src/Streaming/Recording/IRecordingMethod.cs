/*
 * Defines a disposable screen-recording backend that is initialised, started on a screen area,
 * paused, resumed and stopped, then postprocessed and cleaned up.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Core.Video;

namespace Core.Common.Streaming.Recording
{
    internal interface IRecordingMethod : IDisposable
    {
        string FilePath { get; }
        string FileTitle { get; }
        string ExtensionWitoutDot { get; }
        string MimeType { get; }

        bool Init();

        IEnumerable<AudioDevice> GetCaptureDevices();

        /// <summary>
        /// Takes two audio sources plus quality and frame-rate indexes, and returns whether
        /// recording started.
        /// </summary>
        bool Start(Int32Rect area, AudioDevice source1, AudioDevice source2, short qualityIndex, short fpsIndex);

        void Stop();

        void Pause();

        void Resume();

        void Postprocess();

        void MeasuresOnFail();

        void RemoveTemporaryFiles();
    }
}
