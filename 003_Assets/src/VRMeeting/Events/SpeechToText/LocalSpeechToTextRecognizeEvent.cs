/*
 * Wraps one SpeechToTextRecognizeResult, from the VRPrototype speech-to-text service namespace, in
 * a readonly field set once by the constructor.
 */
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.Events.SpeechToText
{
    #region Classes

    public class LocalSpeechToTextRecognizeEvent
    {
        #region Members
        public readonly SpeechToTextRecognizeResult result;

        #endregion // Members

        #region Constructors

        public LocalSpeechToTextRecognizeEvent(SpeechToTextRecognizeResult result)
        {
            this.result = result;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
