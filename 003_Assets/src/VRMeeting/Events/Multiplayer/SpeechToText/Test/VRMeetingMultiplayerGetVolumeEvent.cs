/*
 * Has no payload of its own, and the constructor only forwards the sender id to the base.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerGetVolumeEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerGetVolumeEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
}
