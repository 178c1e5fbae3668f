namespace Core.Common.Entities.Settings
{
    /// <summary>
    /// The helpers shown while snipping an area.
    /// </summary>
    public class CropProperties
    {
        public bool IsShowMagnifier { get; set; } = true;

        public bool IsShowTooltip { get; set; } = true;

        public bool IsHighlightWindow { get; set; } = true;
    }
}
