using CommonComponent;
using VRMeeting.Events.SpeechToText;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Commands
{
    /// <summary> Switches the speech to text language to the next one of the list on each press. </summary>
    public class SpeechToTextChangeLanguageCommand : Command
    {
        private static readonly LanguageCode[] Languages =
        {
            LanguageCode.en_US, LanguageCode.zh_TW, LanguageCode.zh_CN, LanguageCode.ja_JP,
            LanguageCode.ko_KR, LanguageCode.de_DE, LanguageCode.fr_FR, LanguageCode.ru_RU,
        };

        private int languageIndex = 0;

        public LanguageCode CurrentLanguage => Languages[languageIndex];

        public override void ExecutePressDown(Hand handId)
        {
            // The index advances before use, so the first press selects zh_TW, not en_US. From the
            // last entry, index 7, it wraps to 0.
            languageIndex = (languageIndex + 1) % Languages.Length;
            EventBus.TriggerEvent(new LocalSpeechToTextSetLanguageEvent(CurrentLanguage));
        }
    }
}
