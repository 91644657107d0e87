using System;

namespace VRMeeting.MWC
{
    /// <summary>
    /// The answer of the translation service: { "data": { "translations": [ { "translatedText": ..., "detectedSourceLanguage": ... } ] } }.
    /// </summary>
    [Serializable]
    public class GoogleTranslateReturnData
    {
        [Serializable]
        public class Translation
        {
            public string translatedText;
            public string detectedSourceLanguage;
        }

        [Serializable]
        public class TranslationList
        {
            public Translation[] translations;
        }

        /// <summary>
        /// Field names must match the json keys of the answer; a renamed field is left unset when
        /// parsed.
        /// </summary>
        public TranslationList data;
    }
}
