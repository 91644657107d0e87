/*
 * Ids for starting and stopping multiplayer testing; 1206 equals the implicit value of
 * VRMeetingMultiplayerMessageEnd.
 */
namespace VRMeeting.Multiplayer.Test
{
    public enum VRMeetingMultiplayerTestingMessageId
    {
        VRMeetingMultiplayerMessageStartTesting = 1206,
        VRMeetingMultiplayerMessageStopTesting = 1207,
    };
}
