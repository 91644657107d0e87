/*
 * Options menu button ids; SendLog comes last, with value 4.
 */
namespace VRMeeting.NoneVR
{
    public enum OptionsMenuButtons
    {
        Close,
        AvatarSelect,
        Settings,
        Quit,

        SendLog
    }
}
