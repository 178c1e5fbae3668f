/*
 * Keeps a shared list of audio sources for video recording and keeps the two saved audio-source
 * settings consistent with it. The static constructor builds the list once and rebuilds it
 * whenever the Language setting changes, because the list holds localized labels. Each rebuild
 * starts with a no-sound entry, merges every ready render device into one System entry, adds other
 * ready devices as they are, clears saved source ids that no longer match an entry, and then
 * raises OnAudioDevicesUpdate.
 */
using Core.Video;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.Common.Language;
using Core.Common.Properties;

namespace Core.Common.Helpers
{
    public static class HardwareHelper
    {
        public static event Action OnAudioDevicesUpdate;

        static readonly VideoRecorder Recorder;
        public static List<AudioDevice> AudioDevices { get; set; }

        static HardwareHelper()
        {
            Recorder = new VideoRecorder();
            AudioDevices = new List<AudioDevice>();
            Settings.Default.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
            {
                if (args.PropertyName == "Language")
                {
                    UpdateAudioDevices();
                }
            };
            UpdateAudioDevices();
        }

        public static void UpdateAudioDevices()
        {
            // Cleared and refilled in place, so code holding this list reference sees the new
            // contents.
            AudioDevices.Clear();
            // The null id means a null saved source matches this entry and survives the checks
            // below.
            AudioDevices.Add(new AudioDevice { id = null, name = LanguageManager.Instance.Video_NoSound });
            foreach (var device in Recorder.GetAudioDevices().Where(r=>r.isReady))
            {
                // Every ready render device stands for the same "System" entry, which is listed
                // once.
                if (device.isRender)
                {
                    // Every ready render device maps to the same System entry, which is added only
                    // once.
                    if (AudioDevices.All(r => r.id != "System"))
                    {
                        AudioDevices.Add(new AudioDevice
                        {
                            name = LanguageManager.Instance.Video_DefaultSound, id = "System", isRender = true
                        });
                    }
                }
                else
                {
                    AudioDevices.Add(device);
                }
            }

            // A saved id with no matching entry is reset to null, which selects the no-sound
            // entry.
            if (AudioDevices.All(r=>r.id != Settings.Default.Video_AudioSource1Id))
            {
                Settings.Default.Video_AudioSource1Id = null;
            }

            if (AudioDevices.All(r => r.id != Settings.Default.Video_AudioSource2Id))
            {
                Settings.Default.Video_AudioSource2Id = null;
            }
            OnAudioDevicesUpdate?.Invoke();
        }

        public static string ToString(this AudioDevice device)
        {
            // Returns only the device name.
            return device.name;
        }
    }
}
