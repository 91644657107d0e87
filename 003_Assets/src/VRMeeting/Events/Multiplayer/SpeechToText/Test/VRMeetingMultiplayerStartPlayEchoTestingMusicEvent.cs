/*
 * Has no fields of its own, and construction just passes the sender's player id to the base event.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerStartPlayEchoTestingMusicEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerStartPlayEchoTestingMusicEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
}
