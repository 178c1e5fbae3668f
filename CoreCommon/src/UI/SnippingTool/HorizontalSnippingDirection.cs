/*
 * Horizontal direction of a snipping selection: left to right or right to left.
 */
namespace Core.Common.UI.SnippingTool
{
    public enum HorizontalSnippingDirection
    {
        LeftToRight,
        RightToLeft
    }
}
