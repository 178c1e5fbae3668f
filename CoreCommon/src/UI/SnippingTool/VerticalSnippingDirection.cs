/*
 * Vertical direction of a snipping selection: top to bottom or bottom to top.
 */
namespace Core.Common.UI.SnippingTool
{
    public enum VerticalSnippingDirection
    {
        TopToBottom,
        BottomToTop
    }
}
