/*
 * Events that play a tutorial voice-over by name and stop it; the stop event carries no name.
 */
namespace VRMeeting.Events
{
    public class TutorialVoiceOverPlayEvent
    {
        public readonly string voiceName;
        public TutorialVoiceOverPlayEvent(string _voiceName)
        {
            this.voiceName = _voiceName;
        }
    }

    public class TutorialVoiceOverStopEvent
    {
    }
}
