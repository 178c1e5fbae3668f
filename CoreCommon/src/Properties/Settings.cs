/*
 * Fills the settings that are still empty when the static constructor runs, then registers Default
 * with ApplicationSettingsBaseExtension, which lets it be listed among all settings instances and
 * reset. A reset restores every property and keeps none. It then reruns Init, so the editors, crop
 * properties and hot key gestures come back after Reset has cleared them.
 */
using System;
using System.Windows.Input;
using Core.Common.Entities.Settings;
using Core.Common.Helpers;
using Core.Common.Managers;
using Core.Data.Extensions;

namespace Core.Common.Properties
{
    public sealed partial class Settings
    {
        static Settings()
        {
            Init();
            ApplicationSettingsBaseExtension.GetInstance += () => Default;
            ApplicationSettingsBaseExtension.ResetInstanceToDefault += () =>
                ApplicationSettingsBaseExtension.ResetToDefault(Default, Init, null);
        }

        /// <summary>
        /// Fills the settings that have no default value: the editors registered for images, the
        /// snipping helpers and one gesture per hotkey.
        /// </summary>
        private static void Init()
        {
            if (Default.ExternalEditorCollection == null)
            {
                Default.ExternalEditorCollection = ApplicationInfoHelper.GetExternalEditorCollection();
            }
            if (Default.CropProperties == null)
            {
                Default.CropProperties = new CropProperties();
            }
            // Each HotKey member name doubles as a settings property name, so every member needs a
            // property of that name. Only gestures that are still null are filled, which keeps the
            // ones the user set.
            foreach (HotKey hotKey in Enum.GetValues(typeof(HotKey)))
            {
                if (Default[hotKey.ToString()] == null)
                {
                    Default[hotKey.ToString()] = DefaultGesture(hotKey);
                }
            }
            Default.Save();
        }

        private static HotKeyGesture DefaultGesture(HotKey hotKey)
        {
            // Print Screen alone crops. Adding Shift, Control or both picks full screen,
            // crop-and-upload or frozen crop. Members without a case get an empty gesture.
            switch (hotKey)
            {
                case HotKey.KeyCrop:
                    return new HotKeyGesture(Key.PrintScreen, ModifierKeys.None);
                case HotKey.KeyFullscreen:
                    return new HotKeyGesture(Key.PrintScreen, ModifierKeys.Shift);
                case HotKey.KeyCropNUpload:
                    return new HotKeyGesture(Key.PrintScreen, ModifierKeys.Control);
                case HotKey.KeyFrozenCropped:
                    return new HotKeyGesture(Key.PrintScreen, ModifierKeys.Control | ModifierKeys.Shift);
                case HotKey.KeyGlobalEsc:
                    return new HotKeyGesture(Key.Escape, ModifierKeys.None);
                default:
                    return new HotKeyGesture();
            }
        }
    }
}
