/*
 * Like the volume down event, it carries no step size, only the sender id.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerVolumeUpEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerVolumeUpEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }

}
