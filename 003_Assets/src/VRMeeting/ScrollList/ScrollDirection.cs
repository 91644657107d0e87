/*
 * Scroll directions along the vertical and horizontal axes, both ways each.
 */
namespace VRMeeting.ScrollList
{
    public enum ScrollDirection
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft,
    }
}
