/*
 * Carries one LanguageCode; the using directive sits inside the namespace block, so it applies
 * only within that block.
 */
namespace VRMeeting.Events.SpeechToText
{
using VRPrototype.VoiceRecognition.Definitions;

    #region Classes

    public class LocalStartSpeechToTextEvent
    {
        #region Members

        public readonly LanguageCode languageCode;

        #endregion // Members

        #region Constructors

        /// <summary>
        /// Calling with no argument selects en_US.
        /// </summary>
        public LocalStartSpeechToTextEvent(LanguageCode languageCode = LanguageCode.en_US)
        {
            this.languageCode = languageCode;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
