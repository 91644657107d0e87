/*
 * Has no volume amount field, and only the sender id is passed on to the base event.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerVolumeDownEvent: VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerVolumeDownEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }

}
