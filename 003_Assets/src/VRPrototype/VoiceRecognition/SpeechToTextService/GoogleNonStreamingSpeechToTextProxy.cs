namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    public class GoogleNonStreamingSpeechToTextProxy : SpeechToTextRecognitionProxyComponent
    {
        /// <summary>
        /// This proxy always reports the Google non-streaming recognition method.
        /// </summary>
        protected override SpeechToTextRecognitionMethod Method
        {
            get { return SpeechToTextRecognitionMethod.GoogleNonStreaming; }
        }
    }
}
