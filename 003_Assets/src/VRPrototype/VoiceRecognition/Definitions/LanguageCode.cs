namespace VRPrototype.VoiceRecognition.Definitions
{
    /// <summary>
    /// Languages the voice recognition services can work with.
    /// </summary>
    public enum LanguageCode
    {
        Unknown = -1,
        UNIVERSAL = 0,
        /// <summary>
        /// Values count up from 1 after UNIVERSAL, so inserting or reordering entries shifts every
        /// stored number.
        /// </summary>
        en_US,
        zh_CN,
        zh_TW,
        de_DE,
        fr_FR,
        ja_JP,
        ko_KR,
        ru_RU,

        // older name of en_US
        enUS = en_US,
    }
}
