/*
 * Names the two link kinds: a page URL or a direct URL.
 */
namespace Service.Garsatra.Entities
{
    /// <summary>
    /// Explicit values start at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum GarsatraLinkType
    {
        UrlPage = 1,
        UrlDirect = 2
    }
}
