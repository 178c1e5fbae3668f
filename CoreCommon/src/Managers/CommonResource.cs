/*
 * Names three shared resources: a large icon, a drop-zone icon and a file preview.
 */
namespace Core.Common.Managers
{
    public enum CommonResource
    {
        LargeIcon,
        DropZoneIcon,
        FilePreview
    }
}
