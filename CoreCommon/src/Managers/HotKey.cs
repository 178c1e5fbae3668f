/*
 * Gives each global hotkey a fixed unsigned number: screenshot actions use 10 to 18, and recording
 * and drawing actions use 20 to 27.
 */
namespace Core.Common.Managers
{
    public enum HotKey : uint
    {
        KeyCrop = 10,
        KeyFullscreen = 11,
        KeyCropNUpload = 12,
        KeyGlobalEsc = 13,
        KeyDropzone = 14,
        KeyFullscreen10 = 15,
        KeyOpenEditor = 16,
        KeyFrozenCropped = 17,
        KeyOpenFromClipboard = 18,

        /// <summary>
        /// Nothing uses 19, so this group starts at 20.
        /// </summary>
        KeyAbort = 20,
        KeyCropLastArea = 21,
        KeyStartPause = 22,
        KeyStop = 23,
        KeyWebcam = 24,
        KeyArrow = 25,
        KeyRectangle = 26,
        KeyPen = 27,
    }
}
