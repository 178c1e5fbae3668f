// Stands in for AudioDevice of the program's screen and audio recording engine Core.Video (not
// served by any registry).
namespace Core.Video
{
    /// <summary>
    /// A sound device: a render (playback) device or a capture (recording) device.
    /// </summary>
    public class AudioDevice
    {
        public string id;
        public string name;
        public bool isRender;
        public bool isReady;
    }
}
