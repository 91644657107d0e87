using CommonComponent;
using VRMeeting.Events.SpeechToText;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Commands
{
    /// <summary> Speech to text while the button is held: starts recognizing on press down, stops on press up. </summary>
    public class SpeechToTextRecordingCommand : Command
    {
        public LanguageCode LanguageCode { get; set; } = LanguageCode.en_US;

        /// <summary>
        /// LanguageCode is read at press down, so a change during a recording takes effect from the
        /// next press. The stop event carries no language.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            EventBus.TriggerEvent(new LocalStartSpeechToTextEvent(LanguageCode));
        }

        public override void ExecutePressUp(Hand handId)
        {
            EventBus.TriggerEvent(new LocalStopSpeechToTextEvent());
        }
    }
}
