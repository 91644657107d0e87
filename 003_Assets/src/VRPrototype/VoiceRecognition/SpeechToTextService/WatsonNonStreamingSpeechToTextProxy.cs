namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Registers its own IBM Watson non-streaming machine while the component lives.
    /// </summary>
    public class WatsonNonStreamingSpeechToTextProxy : SpeechToTextRecognitionProxyComponent
    {
        protected override SpeechToTextRecognitionMethod Method
        {
            get { return SpeechToTextRecognitionMethod.IBMWatsonNonStreaming; }
        }
    }
}
