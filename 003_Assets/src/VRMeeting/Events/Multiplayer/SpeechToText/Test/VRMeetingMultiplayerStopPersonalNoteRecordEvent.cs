/*
 * Matches the start event for personal note recording and likewise carries only the sender id.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerStopPersonalNoteRecordEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerStopPersonalNoteRecordEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
}
