// Stand-in for Microsoft.CognitiveServices.Speech.Audio.AudioConfig of the Azure AI Speech SDK: which audio input is recognized.
namespace Microsoft.CognitiveServices.Speech.Audio
{
    public class AudioConfig
    {
        public bool UsesDefaultMicrophone { get; private set; }

        private AudioConfig() { }

        public static AudioConfig FromDefaultMicrophoneInput()
        {
            return new AudioConfig { UsesDefaultMicrophone = true };
        }
    }
}
