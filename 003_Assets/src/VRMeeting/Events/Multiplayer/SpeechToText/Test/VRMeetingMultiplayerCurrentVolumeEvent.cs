/*
 * Carries a current and a maximum volume as readonly integers beside the sender id. No check keeps
 * the current value within the maximum or above zero.
 */
namespace VRMeeting.Events.Multiplayer.SpeechToText.Test
{
    public class VRMeetingMultiplayerCurrentVolumeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int currentVolume;
        public readonly int maxVolume;

        public VRMeetingMultiplayerCurrentVolumeEvent(string senderPlayerId, int currentVolume, int maxVolume) : base(senderPlayerId)
        {
            this.currentVolume = currentVolume;
            this.maxVolume = maxVolume;
        }
    }

}
