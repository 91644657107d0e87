using System;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Reply of the Baidu speech recognition api: error number and message, and the recognized sentences
    /// </summary>
    [Serializable]
    public class BaiduSpeechToTextRecognizeResult
    {
        /// <summary>
        /// Field names match the reply's JSON keys, since JsonUtility fills them by name.
        /// </summary>
        public int err_no;
        public string err_msg;
        public string corpus_no;
        public string sn;
        public string[] result;

        /// <summary>
        /// The result in the form the other services give (each sentence an alternative, Baidu gives no confidence)
        /// </summary>
        public SpeechToTextRecognizeResult ToGoogleResult()
        {
            // A missing result list gives an empty alternatives array, not null.
            int count = result != null ? result.Length : 0;
            SpeechToTextRecognizeResult converted = new SpeechToTextRecognizeResult
            {
                final = true,
                keywordExist = false,
                alternatives = new SpeechToTextRecognitionAlternatives[count],
                keywords = null
            };
            for (int i = 0; i < count; i++)
            {
                converted.alternatives[i] = new SpeechToTextRecognitionAlternatives
                {
                    text = result[i] ?? string.Empty,
                    confidence = 1.0f
                };
            }
            return converted;
        }
    }
}
