/*
 * Button bounce modes and button states, each starting at zero.
 */
namespace VRMeeting.Menu
{
    public enum BtnBounceType
    {
        HandExit = 0,
        Callback,
        NoUnpress,
    }

    public enum BtnState
    {
        Normal = 0,
        Clicked,
        Disabled,
        Enter,
        Forbidden,
        UnClicked,
    }
}
