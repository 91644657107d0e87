/*
 * Touch pad division layouts, numbered from zero with Single first.
 */
namespace VRMeeting.ControllerHotKey
{
    public enum TouchPadDivision
    {
        Single = 0,
        UpDown,
        LeftRight,
        UpDownLeftRight,
    }
}
