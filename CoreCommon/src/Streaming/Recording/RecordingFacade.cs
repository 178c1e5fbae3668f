/*
 * Wraps a single recording method behind a facade that mostly turns failures into log entries and
 * return values instead of exceptions. Init must run first: it creates a NewRecordingMethod and
 * stores it in the one shared field. Every other member reads that field, and all of them except
 * GetCaptureDevices check it for null first. Start, Pause, Resume, Process, Stop and Dispose catch
 * and log exceptions, while MeasuresOnFail and RemoveTemporaryFiles let them reach the caller. The
 * string properties yield an empty string until a method exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Core.Common.Language;
using Core.Common.Streaming.Recording.New;
using Core.Data.Logger;
using Core.Video;

namespace Core.Common.Streaming.Recording
{
    public class RecordingFacade : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The only instance the facade drives; null before Init and after Dispose, which is what
        /// makes the other members fall back to empty strings, false or no-ops.
        /// </summary>
        private IRecordingMethod _recordingMethod;

        #endregion

        #region Public Properties

        public String FilePath
        {
            get
            {
                // A method that reports a null path also yields an empty string here, not only a
                // missing method.
                return _recordingMethod?.FilePath ?? String.Empty;
            }
        }

        public String ExtensionWitoutDot
        {
            get
            {
                return _recordingMethod?.ExtensionWitoutDot ?? String.Empty;
            }
        }

        public String MimeType
        {
            get
            {
                return _recordingMethod?.MimeType ?? String.Empty;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Always builds a new recording method, disposing any earlier one first. Returns false on
        /// failure or exception.
        /// </summary>
        public bool Init()
        {
            bool isSuccess = false;
            try
            {
                // If this Dispose throws, the catch logs it and Init returns false with the old,
                // already disposed instance still in the field.
                _recordingMethod?.Dispose();
                // The field is assigned before its Init runs, so a failed Init still leaves this
                // instance in place and Start, Pause and the rest will call it.
                _recordingMethod = new NewRecordingMethod();
                isSuccess = _recordingMethod.Init();

                if (isSuccess)
                {
                    // The two checks are exclusive, so exactly one message is logged for each Init
                    // that does not throw.
                    LogManager.WriteMessageToLog("RecordingFacade.Init", "MF selected");
                }
                if (!isSuccess)
                {
                    LogManager.WriteMessageToLog("RecordingFacade.Init", "No video engine selected");
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.Init", ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Puts a "no sound" entry first so index 0 means no audio. Returns null on failure,
        /// including when Init has not run.
        /// </summary>
        public List<AudioDevice> GetCaptureDevices()
        {
            try
            {
                // Copies the devices into a new list before the insert below; if the field is
                // null, the resulting exception is caught and null is returned.
                List<AudioDevice> audioDevices = new List<AudioDevice>(_recordingMethod.GetCaptureDevices());
                // Example: devices A and B become [no sound, A, B], so each real device's index is
                // one higher than in the method's own list.
                audioDevices.Insert(0, new AudioDevice {name = LanguageManager.Instance.Video_NoSound});
                return audioDevices;
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.GetCaptureDevices", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns false when not initialised or on an exception; errors are logged, never thrown.
        /// </summary>
        public bool Start(Int32Rect area, AudioDevice source1, AudioDevice source2, Int16 qualityIndex, Int16 fpsIndex)
        {
            bool isSuccess = false;

            try
            {
                if (_recordingMethod != null)
                {
                    // Area, quality and fps indices are passed through as given; the facade does
                    // no range checks on them.
                    isSuccess = _recordingMethod.Start(area, source1, source2, qualityIndex, fpsIndex);
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.Start", ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// True means the call returned without throwing, not that recording paused.
        /// </summary>
        public bool Pause()
        {
            bool isSuccess = false;
            try
            {
                if (_recordingMethod != null)
                {
                    _recordingMethod.Pause();
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.Pause", ex);
            }
            return isSuccess;
        }

        public bool Resume()
        {
            bool isSuccess = false;
            try
            {
                if (_recordingMethod != null)
                {
                    // As with Pause, true only reports that the call returned without throwing.
                    _recordingMethod.Resume();
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.Resume", ex);
            }
            return isSuccess;
        }

        public bool Process()
        {
            bool isSuccess = false;
            try
            {
                if (_recordingMethod != null)
                {
                    // Process delegates to Postprocess; true means it returned without an
                    // exception.
                    _recordingMethod.Postprocess();
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.Process", ex);
            }
            return isSuccess;
        }

        public void Stop()
        {
            try
            {
                if (_recordingMethod != null)
                {
                    // A null field or an exception both end without any signal to the caller, the
                    // latter only in the log.
                    _recordingMethod.Stop();
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.Stop", ex);
            }
        }

        /// <summary>
        /// Unlike the other methods, exceptions here reach the caller.
        /// </summary>
        public void MeasuresOnFail()
        {
            if (_recordingMethod != null)
            {
                _recordingMethod.MeasuresOnFail();
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Sets the field to null, so later calls act as uninitialised and a second Dispose does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_recordingMethod != null)
                {
                    _recordingMethod.Dispose();
                    // Cleared only after Dispose returns; if it throws, the field keeps the
                    // instance and a later Dispose calls it again.
                    _recordingMethod = null;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteExceptionToLog("RecordingFacade.Dispose", ex);
            }
        }

        #endregion

        #region Other

        public void RemoveTemporaryFiles()
        {
            // The null-conditional call skips the work when no method exists, but an exception
            // from it is not caught here.
            _recordingMethod?.RemoveTemporaryFiles();
        }
        #endregion
    }
}
