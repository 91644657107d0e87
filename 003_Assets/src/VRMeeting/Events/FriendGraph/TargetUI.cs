/*
 * Choices of UI target: all, location and status, or nickname.
 */
namespace VRMeeting.Events.FriendGraph
{
    public enum TargetUI
    {
        ALL,
        LOCATION_AND_STATUS,
        NICKNAME
    }
}
