namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// reason says why recognition ended. message is free text such as "recognizer stopped
    /// normally".
    /// </summary>
    public struct EmotionRecognizeStopResponse
    {
        public EmotionRecognizeHandlerStopReason reason;
        public string message;
    }
}
