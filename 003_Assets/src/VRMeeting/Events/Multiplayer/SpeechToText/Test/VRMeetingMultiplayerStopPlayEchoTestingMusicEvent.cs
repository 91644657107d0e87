/*
 * Serves as the counterpart of the start echo music event, holding nothing but the sender id given
 * to the base.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerStopPlayEchoTestingMusicEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerStopPlayEchoTestingMusicEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }


}
