namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    public struct SpeechToTextHandlerProcessingResponse
    {
        public SpeechToTextHandlerProcessingStatus reason;

        /// <summary>
        /// Localization key of the status, e.g. STRING_SpeechToTextHandlerProcessingStatus_Recognizing
        /// </summary>
        public string ToL10NString()
        {
            // The key is built from the enum member name, so renaming a status member changes its
            // localization key.
            return "STRING_SpeechToTextHandlerProcessingStatus_" + reason.ToString();
        }
    }
}
