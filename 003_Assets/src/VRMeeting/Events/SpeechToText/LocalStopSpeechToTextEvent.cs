/*
 * Carries a stop request in one of two forms: plain, or with callbacks for a final result and a
 * processing status.
 */
using System;
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.Events.SpeechToText
{
    #region Classes

    public class LocalStopSpeechToTextEvent
    {
        #region Members

        public readonly bool enableEndRecognition;
        public readonly Action<SpeechToTextRecognizeResult> endResultCallback;
        public readonly Action<SpeechToTextHandlerProcessingResponse> endProcessingStatusCallback;

        #endregion // Members

        #region Constructors

        /// <summary>
        /// The plain form sets enableEndRecognition to false and leaves both callbacks null, their
        /// default values.
        /// </summary>
        public LocalStopSpeechToTextEvent()
        {
            enableEndRecognition = false;
        }

        /// <summary>
        /// This form always sets the flag to true, even if both callbacks passed are null.
        /// </summary>
        public LocalStopSpeechToTextEvent(Action<SpeechToTextRecognizeResult> endResult, Action<SpeechToTextHandlerProcessingResponse> endProcessingStatus)
        {
            enableEndRecognition = true;
            endResultCallback = endResult;
            endProcessingStatusCallback = endProcessingStatus;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
