namespace Core.Common.Entities.Settings
{
    /// <summary>
    /// What the program does with a finished upload: nothing, copy the link (to the page or to the
    /// image), or copy the image itself.
    /// </summary>
    public enum ActionAfterUpload
    {
        Idle,
        CopyUrlPage,
        CopyUrlImage,
        CopyImage
    }
}
