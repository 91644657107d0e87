/*
 * Enums for invitation reply state, join room results and room types; each starts at zero, with
 * Success at zero and failures numbered upward from one in listed order.
 */
namespace VRMeeting
{
    public enum InvitationReply
    {
        UnRead = 0,
        Read,
        Accept,
        Decline,
    }

    public enum JoinRoomResultType
    {
        Success = 0,
        FailDownloadMeetingList,
        RoomTokenEmpty,
        RoomPasswordEmpty,
        JoinRecurrentRoomFail,
        SessionDataIsNull,
        FileRoomDataIsNull,
        FileRoomDataIsNotSuccess,
        PersonalSavedDataIsNull,
        LoadAssetBundleSceneFail,
    }

    public enum JoinRoomType
    {
        UnKnow = 0,
        MyHome,
        OthersHome,
        MeetingRoom,
        MR,
        CustomScene,
    }
}
