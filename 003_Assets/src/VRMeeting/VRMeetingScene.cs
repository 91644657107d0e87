/*
 * App scenes numbered from zero, InitializationScene first and AltatroPortalScene six.
 */
namespace VRMeeting
{
    public enum VRMeetingScene
    {
        InitializationScene = 0,
        UserLoginScene,
        LogoScene,
        LobbyScene,
        RoomBaseScene,
        RoomScene,
        AltatroPortalScene
    }
}
