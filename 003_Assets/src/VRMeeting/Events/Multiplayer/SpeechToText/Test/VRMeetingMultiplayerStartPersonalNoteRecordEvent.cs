/*
 * Carries no data besides the sender id, so its type alone distinguishes it from the matching stop
 * event.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerStartPersonalNoteRecordEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerStartPersonalNoteRecordEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
}
