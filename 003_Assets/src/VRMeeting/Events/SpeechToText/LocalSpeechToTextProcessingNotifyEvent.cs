/*
 * Wraps one SpeechToTextHandlerProcessingResponse from the VRPrototype speech-to-text service
 * namespace; the constructor stores the reference as given and the message adds no other state.
 */
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.Events.SpeechToText
{
    #region Classes
    public class LocalSpeechToTextProcessingNotifyEvent
    {
        #region Members

        public readonly SpeechToTextHandlerProcessingResponse response;

        #endregion // Members

        #region Constructors
        public LocalSpeechToTextProcessingNotifyEvent(SpeechToTextHandlerProcessingResponse response)
        {
            this.response = response;
        }

        #endregion 
    }

    #endregion // Classes
}
