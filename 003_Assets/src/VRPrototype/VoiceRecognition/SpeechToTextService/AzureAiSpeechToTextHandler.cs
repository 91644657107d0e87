/*
 * Wraps an AzureAiSpeechRecognizer component in the speech-to-text handler interface. Awake adds
 * the recognizer to the same GameObject and subscribes four callbacks; OnDestroy removes them.
 * StartRecognizingEx stores the result and status callbacks, mutes the local mic through the event
 * bus and starts listening. StopRecognizing stops listening and unmutes. Interim text is forwarded
 * as non-final results and remembered, and if listening stops before any final result is
 * delivered, the last interim text is sent as the final result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using VRMeeting.Events.LocalMic;
using VRMeeting.Definitions.LocalMic;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    public class AzureAiSpeechToTextHandler : SpeechToTextHandler
    {
        /// <summary>
        /// Languages reported by GetSupprtedLanguages and checked by IsLanguageSupport.
        /// </summary>
        private LanguageCode[] supportLanguages = { LanguageCode.en_US, LanguageCode.zh_CN, LanguageCode.zh_TW, LanguageCode.de_DE, LanguageCode.fr_FR, LanguageCode.ja_JP, LanguageCode.ko_KR };
        /// <summary>
        /// Locale string last sent to the recognizer. It starts as en-US until SetLanguage runs,
        /// and GetCurrentLanguage maps it back to the enum.
        /// </summary>
        private string languageCodeStr = "en-US";
        private AzureAiSpeechRecognizer recognizer;
        /// <summary>
        /// Latest interim text in the current listening session. OnStartListening resets it to
        /// empty, and OnStopListening sends it as the final text when no final result reached the
        /// callback.
        /// </summary>
        private string lastRecognizedResult = "";
        private bool isRunning = false;
        private Action<SpeechToTextRecognizeResult> recognizedCb;
        private Action<SpeechToTextHandlerProcessingResponse> notifyCb;
        /// <summary>
        /// Set once a final result reaches recognizedCb and cleared at each start of listening. It
        /// keeps OnStopListening from sending a second final result.
        /// </summary>
        private bool isFinalResultExecuted = false;

        /// <summary>
        /// Needs Awake to have created the recognizer. The callbacks stored here are the ones every
        /// later interim, final and status event uses. Returns true whether or not listening
        /// actually began.
        /// </summary>
        public override bool StartRecognizingEx(Action<SpeechToTextRecognizeResult> inResultCb, Action<SpeechToTextHandlerProcessingResponse> inNotifyCb)
        {
            Debug.Log("[AzureAiSpeechToTextHandler][StartRecognizingEx][Enter]");

            if (null != recognizer)
            {
                recognizedCb = inResultCb;
                notifyCb = inNotifyCb;

                // Mute local in case TTS output interfere the recognize result
                LocalMicMuteEvent theLocalMicMuteEvent = new LocalMicMuteEvent(LocalMicMuteSource.LOCAL_MIC_MUTE_SOURCE_VOICE_INPUT);
                CommonComponent.EventBus.TriggerEvent(theLocalMicMuteEvent);

                recognizer.StartListening();
                // Cleared by StopRecognizing and also by OnStopListening, so it drops whenever the
                // recognizer reports a stop.
                isRunning = true;
            }
            else
            {
                Debug.LogError("[AzureAiSpeechToTextHandler][StartRecognizingEx] recognizer is null");
            }

            Debug.Log("[AzureAiSpeechToTextHandler][StartRecognizingEx][Leave]");
            return true;
        }

        /// <summary>
        /// Only StartRecognizingEx, the overload taking a result and a status callback, starts
        /// listening. This overload only logs and returns true.
        /// </summary>
        public override bool StartRecognizing(Action<SpeechToTextRecognizeResult> callback)
        {
            Debug.LogError("[AzureAiSpeechToTextHandler][StartRecognizing] Not support");
            return true;
        }

        /// <summary>
        /// Results that arrive after the stop go to the callbacks stored in StartRecognizingEx,
        /// through OnFinalResult or OnStopListening.
        /// </summary>
        public override bool StopRecognizing(Action<SpeechToTextRecognizeResult> callback)
        {
            Debug.Log("[AzureAiSpeechToTextHandler][StopRecognizing][Enter]");

            if (null != recognizer)
            {
                recognizer.StopListening();
                isRunning = false;

                // Unmute local until recognize done
                LocalMicUnmuteEvent theLocalMicUnmuteEvent = new LocalMicUnmuteEvent(LocalMicMuteSource.LOCAL_MIC_MUTE_SOURCE_VOICE_INPUT);
                CommonComponent.EventBus.TriggerEvent(theLocalMicUnmuteEvent);
            }
            else
            {
                Debug.Log("[AzureAiSpeechToTextHandler][StopRecognizing] recognizer is null");
            }

            Debug.Log("[AzureAiSpeechToTextHandler][StopRecognizing][Leave]");
            return true;
        }

        public override bool StopRecognizing(Action<SpeechToTextRecognizeResult> callback, Action<SpeechToTextRecognizeResult> lastCallback, Action<SpeechToTextHandlerProcessingResponse> lastNotifyCallback)
        {
            Debug.LogError("[AzureAiSpeechToTextHandler][StopRecognizing] Not support");
            return true;
        }

        public override bool IsSupportKeywordRecognize()
        {
            Debug.Log("[AzureAiSpeechToTextHandler][IsSupportKeywordRecognize]");
            return false;
        }

        public override bool IsRunning()
        {
            Debug.Log("[AzureAiSpeechToTextHandler][IsRunning] isRunning : " + isRunning);
            return isRunning;
        }

        /// <summary>
        /// Maps the enum to a locale string and pushes it to the recognizer, so Awake must have run
        /// first. Any code without a case falls back to en-US, which is still applied, and the
        /// method returns false.
        /// </summary>
        public override bool SetLanguage(LanguageCode inLangCode)
        {
            Debug.Log("[AzureAiSpeechToTextHandler][SetLanguage] lang : " + inLangCode);

            switch (inLangCode)
            {
                case LanguageCode.en_US:
                    languageCodeStr = "en-US";
                    break;
                case LanguageCode.zh_CN:
                    languageCodeStr = "zh-CN";
                    break;
                case LanguageCode.zh_TW:
                    languageCodeStr = "zh-TW";
                    break;
                case LanguageCode.de_DE:
                    languageCodeStr = "de-DE";
                    break;
                case LanguageCode.fr_FR:
                    languageCodeStr = "fr-FR";
                    break;
                case LanguageCode.ja_JP:
                    languageCodeStr = "ja-JP";
                    break;
                case LanguageCode.ko_KR:
                    languageCodeStr = "ko-KR";
                    break;
                case LanguageCode.ru_RU:
                    languageCodeStr = "ru-RU";
                    break;
                default:
                    languageCodeStr = "en-US";
                    recognizer.SetLanguageCode(languageCodeStr);
                    return false;
            }

            recognizer.SetLanguageCode(languageCodeStr);
            return true;
        }

        public override void SetAlternativeLanguage(List<LanguageCode> languages)
        {
            Debug.LogError("[AzureAiSpeechToTextHandler][SetAlternativeLanguage] Not supported");
        }

        public override LanguageCode GetCurrentLanguage()
        {
            Debug.Log("[AzureAiSpeechToTextHandler][GetCurrentLanguage] languageCodeStr : " + languageCodeStr);

            // Reverses SetLanguage. A bare "zh" also maps to zh_CN, and any other unlisted string
            // gives Unknown.
            switch (languageCodeStr)
            {
                case "en-US":
                    return LanguageCode.en_US;
                case "zh":
                case "zh-CN":
                    return LanguageCode.zh_CN;
                case "zh-TW":
                    return LanguageCode.zh_TW;
                case "de-DE":
                    return LanguageCode.de_DE;
                case "fr-FR":
                    return LanguageCode.fr_FR;
                case "ja-JP":
                    return LanguageCode.ja_JP;
                case "ko-KR":
                    return LanguageCode.ko_KR;
                case "ru-RU":
                    return LanguageCode.ru_RU;
                default:
                    return LanguageCode.Unknown;
            }
        }

        public override LanguageCode[] GetSupprtedLanguages()
        {
            Debug.Log("[AzureAiSpeechToTextHandler][GetSupprtedLanguages]");
            return supportLanguages;
        }

        public override bool IsLanguageSupport(LanguageCode inLangCode)
        {
            Debug.Log("[AzureAiSpeechToTextHandler][IsLanguageSupport] inLangCode : " + inLangCode);

            if (supportLanguages.Contains(inLangCode))
                return true;

            return false;
        }

        /// <summary>
        /// The recognizer lives on this same GameObject. The four subscriptions here drive all
        /// result and status delivery.
        /// </summary>
        void Awake()
        {
            if (null == recognizer)
            {
                recognizer = gameObject.AddComponent<AzureAiSpeechRecognizer>();
            }

            if (null != recognizer)
            {
                recognizer.AddInterimResultCallback(OnRecognizingResult);
                recognizer.AddFinalResultCallback(OnFinalResult);
                recognizer.AddStartListeningCallback(OnStartListening);
                recognizer.AddStopListeningCallback(OnStopListening);
            }
            else
            {
                Debug.LogError("[AzureAiSpeechToTextHandler][Awake] Unable to get recognizer");
            }
        }

        void OnDestroy()
        {
            // unregister talk event by remove in first in case receive talk event but AzureAiSpeechRecognizer not exist
            if (null != recognizer)
            {
                recognizer.RemoveInterimResultCallback(OnRecognizingResult);
                recognizer.RemoveFinalResultCallback(OnFinalResult);
                recognizer.RemoveStartListeningCallback(OnStartListening);
                recognizer.RemoveStopListeningCallback(OnStopListening);
            }
        }

        public void OnStartListening()
        {
            Debug.Log("[AzureAiSpeechToTextHandler][OnStartListening]");

            if (null != notifyCb)
            {
                SpeechToTextHandlerProcessingResponse theResponse = new SpeechToTextHandlerProcessingResponse();
                theResponse.reason = SpeechToTextHandlerProcessingStatus.Recognizing;
                notifyCb(theResponse);
            }

            // Both per-session values are reset here, so a stop later in this session judges only
            // what this session produced.
            isFinalResultExecuted = false;
            lastRecognizedResult = "";
        }

        public void OnStopListening()
        {
            isRunning = false;

            // Example: interim texts "hel" and then "hello" arrive, and listening stops with no
            // final result, so "hello" goes out as the final text. With no interim text at all,
            // the forced final text is empty.
            if (false == isFinalResultExecuted)
            {
                OnFinalResult(lastRecognizedResult);
                Debug.Log("[AzureAiSpeechToTextHandler][OnStopListening] Final result callback is not executed but user forced to stop, try to call final result callback");
            }

            Debug.Log("[AzureAiSpeechToTextHandler][OnStopListening]");
        }

        /// <summary>
        /// Each interim result replaces the stored text and goes out as a non-final result with one
        /// alternative at a fixed confidence of 1.0.
        /// </summary>
        public void OnRecognizingResult(string inResult)
        {
            Debug.Log("[AzureAiSpeechToTextHandler][OnRecognizingResult]");

            lastRecognizedResult = inResult;

            if (null != recognizedCb)
            {
                SpeechToTextRecognizeResult theResult = new SpeechToTextRecognizeResult();
                theResult.final = false;
                theResult.alternatives = new SpeechToTextRecognitionAlternatives[1];
                theResult.alternatives[0].confidence = 1.0f;
                theResult.alternatives[0].text = inResult;

                recognizedCb(theResult);
            }
            else
            {
                Debug.LogError("[AzureAiSpeechToTextHandler][OnRecognizingResult] recognizedCb is null");
            }
        }

        public void OnFinalResult(string inResult)
        {
            Debug.Log("[AzureAiSpeechToTextHandler][OnFinalResult]");

            if (null != recognizedCb)
            {
                SpeechToTextRecognizeResult theResult = new SpeechToTextRecognizeResult();
                theResult.final = true;
                theResult.alternatives = new SpeechToTextRecognitionAlternatives[1];
                theResult.alternatives[0].confidence = 1.0f;
                theResult.alternatives[0].text = inResult;

                recognizedCb(theResult);

                // Set only when the callback ran. A final result dropped for lack of a callback
                // therefore still lets OnStopListening send one on stop.
                isFinalResultExecuted = true;
            }
            else
            {
                Debug.LogError("[AzureAiSpeechToTextHandler][OnFinalResult] recognizedCb is null");
            }

            // Success status is sent even when the final text is empty, as in the forced-final
            // path from OnStopListening.
            if (null != notifyCb)
            {
                SpeechToTextHandlerProcessingResponse theResponse = new SpeechToTextHandlerProcessingResponse();
                theResponse.reason = SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess;
                notifyCb(theResponse);
            }
            else
            {
                Debug.LogError("[AzureAiSpeechToTextHandler][OnFinalResult] notifyCb is null");
            }
        }
    }
}
