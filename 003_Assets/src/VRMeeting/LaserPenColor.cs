/*
 * Laser pen colors; Size comes after the last color and equals the color count.
 */
namespace VRMeeting
{
    public enum LaserPenColor
    {
        Orange = 0,
        Red,
        Yellow,
        Green,
        Blue,
        Purple,
        Size,
    }
}
