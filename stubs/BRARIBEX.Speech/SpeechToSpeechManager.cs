// Stand-in for BRARIBEX.Speech.SpeechToSpeechManager (speech-to-speech translation); nothing is translated here.
namespace BRARIBEX.Speech
{
    public class SpeechToSpeechManager
    {
        private bool isStart;
        private bool isMuteSource;

        public bool IsStart() => isStart;

        public bool IsMuteSource() => isMuteSource;

        public void StopTranslation()
        {
            isStart = false;
            isMuteSource = false;
        }

        public void ChangeSelfCaptionLanguageCode() { }
    }
}
