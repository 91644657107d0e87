namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Registers its own IBM Watson streaming machine while the component lives.
    /// </summary>
    public class WatsonStreamingSpeechToTextRecognitionProxy : SpeechToTextRecognitionProxyComponent
    {
        protected override SpeechToTextRecognitionMethod Method
        {
            get { return SpeechToTextRecognitionMethod.IBMWatsonStreaming; }
        }
    }
}
