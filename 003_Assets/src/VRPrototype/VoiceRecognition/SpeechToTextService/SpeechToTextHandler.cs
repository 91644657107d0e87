using System;
using System.Collections.Generic;
using UnityEngine;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// A speech to text service: recognizes the user's speech and calls back with the text, in the language set
    /// </summary>
    public abstract class SpeechToTextHandler : MonoBehaviour
    {
        /// <summary>
        /// Only onProcessingNotifyCallback is read by the shown base code, through
        /// NotifyProcessing.
        /// </summary>
        protected Action<SpeechToTextRecognizeResult> onSpeechToTextRecognizeCallback;
        protected Action<SpeechToTextHandlerProcessingResponse> onProcessingNotifyCallback;
        protected Action<SpeechToTextHandlerStopResponse> onHandlerStoppedCallback;

        // keywords (phrases) the service should favour; the value is the keyword as given
        protected Dictionary<string, string> keywordList = new Dictionary<string, string>();

        public abstract bool StartRecognizing(Action<SpeechToTextRecognizeResult> callback);

        /// <summary>
        /// Recognize with processing notifications (voice detected, recognizing, result ...)
        /// </summary>
        public abstract bool StartRecognizingEx(Action<SpeechToTextRecognizeResult> resultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyCallback);

        public abstract bool StopRecognizing(Action<SpeechToTextRecognizeResult> callback);

        /// <summary>
        /// Stop, and recognize the speech still recorded with the last callbacks
        /// </summary>
        public abstract bool StopRecognizing(Action<SpeechToTextRecognizeResult> callback, Action<SpeechToTextRecognizeResult> lastCallback, Action<SpeechToTextHandlerProcessingResponse> lastNotifyCallback);

        public abstract bool IsRunning();

        public abstract bool IsSupportKeywordRecognize();

        public abstract bool SetLanguage(LanguageCode language);

        public abstract void SetAlternativeLanguage(List<LanguageCode> languages);

        public abstract LanguageCode GetCurrentLanguage();

        public abstract LanguageCode[] GetSupprtedLanguages();

        public abstract bool IsLanguageSupport(LanguageCode queryLanguage);

        public void AddKeyword(string keyword)
        {
            // Empty and duplicate keywords are ignored, so adding one twice keeps a single entry
            // and never throws as Dictionary.Add would.
            if (string.IsNullOrEmpty(keyword) || keywordList.ContainsKey(keyword))
            {
                return;
            }
            keywordList.Add(keyword, keyword);
        }

        public void RemoveKeyword(string keyword)
        {
            // Null is skipped because Dictionary.Remove throws on a null key; removing an unknown
            // keyword changes nothing.
            if (!string.IsNullOrEmpty(keyword))
            {
                keywordList.Remove(keyword);
            }
        }

        public void ClearKeywords()
        {
            keywordList.Clear();
        }

        public void RegisterHandlerStoppedCallback(Action<SpeechToTextHandlerStopResponse> callback)
        {
            // Delegates combine, so a callback registered twice fires twice; each unregister
            // removes one occurrence.
            onHandlerStoppedCallback += callback;
        }

        public void UnregisterHandlerStoppedCallback(Action<SpeechToTextHandlerStopResponse> callback)
        {
            onHandlerStoppedCallback -= callback;
        }

        protected void OnHandlerStopped(SpeechToTextHandlerStopReason stopReason, string msg)
        {
            // With no listeners the stop is dropped without building a response.
            if (onHandlerStoppedCallback == null)
            {
                return;
            }
            onHandlerStoppedCallback(new SpeechToTextHandlerStopResponse
            {
                reason = stopReason,
                message = msg
            });
        }

        protected static SpeechToTextHandlerProcessingResponse PackResponse(SpeechToTextHandlerProcessingStatus status)
        {
            return new SpeechToTextHandlerProcessingResponse { reason = status };
        }

        protected void NotifyProcessing(SpeechToTextHandlerProcessingStatus status)
        {
            NotifyProcessing(onProcessingNotifyCallback, status);
        }

        /// <summary>
        /// Static so a subclass can notify callbacks other than the stored one, such as the last
        /// callbacks given to StopRecognizing; a null callback is skipped.
        /// </summary>
        protected static void NotifyProcessing(Action<SpeechToTextHandlerProcessingResponse> notifyCallback, SpeechToTextHandlerProcessingStatus status)
        {
            if (notifyCallback != null)
            {
                notifyCallback(new SpeechToTextHandlerProcessingResponse { reason = status });
            }
        }
    }
}
