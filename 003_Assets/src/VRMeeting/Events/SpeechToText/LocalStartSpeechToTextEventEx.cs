/*
 * Carries two callbacks, a primary language and an optional list of alternative languages, all
 * readonly after construction.
 */
using System;
using System.Collections.Generic;
using VRPrototype.VoiceRecognition.Definitions;
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.Events.SpeechToText
{
    public class LocalStartSpeechToTextEventEx
    {
        public readonly Action<SpeechToTextRecognizeResult> resultCb;
        public readonly Action<SpeechToTextHandlerProcessingResponse> notifyCb;
        public readonly LanguageCode languageCode;
        public readonly List<LanguageCode> altLanguageCodes;

        /// <summary>
        /// Omitting the last two arguments gives en_US and a null alternative list, not an empty
        /// one; both callbacks are stored without null checks, so receivers must test them before
        /// invoking.
        /// </summary>
        public LocalStartSpeechToTextEventEx(Action<SpeechToTextRecognizeResult> inResultCb, Action<SpeechToTextHandlerProcessingResponse> inNotifyCb, LanguageCode inLang = LanguageCode.en_US,
            List<LanguageCode> inLangs = null)
        {
            this.resultCb = inResultCb;
            this.notifyCb = inNotifyCb;
            this.languageCode = inLang;
            this.altLanguageCodes = inLangs;
        }
    }
}
