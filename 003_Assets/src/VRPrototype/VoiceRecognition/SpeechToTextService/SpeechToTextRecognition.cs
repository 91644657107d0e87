using System;
using System.Collections.Generic;
using UnityEngine;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// A registered speech to text machine: its handler and the callbacks of its users
    /// </summary>
    public class SpeechToTextRecognition
    {
        private SpeechToTextHandler recognitionHandler;
        private Action<SpeechToTextRecognizeResult> onRecognizeCallback;
        /// <summary>
        /// The callbacks of the last StartRecognizingEx; a successful stop removes them again and
        /// leaves those added through RegisterCallback.
        /// </summary>
        private Action<SpeechToTextRecognizeResult> startedResultCallback;
        private Action<SpeechToTextHandlerProcessingResponse> startedNotifyCallback;
        private Action<SpeechToTextHandlerProcessingResponse> onProcessingNotifyCallback;
        private Action<SpeechToTextHandlerStopResponse> onHandlerStoppedCallback;
        /// <summary>
        /// True from a successful start until a successful stop or until the handler reports it
        /// stopped.
        /// </summary>
        private bool isCallbackRegistered;

        public SpeechToTextHandler RecognitionHandler { get { return recognitionHandler; } }

        public SpeechToTextRecognition(SpeechToTextHandler handler)
        {
            recognitionHandler = handler;
            // The handler's stop event holds a reference to this object until Destroy unregisters
            // it.
            recognitionHandler.RegisterHandlerStoppedCallback(OnHandlerStopped);
        }

        public bool StartRecognizing()
        {
            // The handler always gets this object's OnRecognition, which fans each result out to
            // every registered callback.
            if (recognitionHandler.StartRecognizing(OnRecognition))
            {
                Debug.Log("[SpeechToTextRecognition] start recognizing success");
                isCallbackRegistered = true;
                return true;
            }
            Debug.Log("[SpeechToTextRecognition] start recognizing fail");
            return false;
        }

        /// <summary>
        /// Start with callbacks of this call only (result and processing status)
        /// </summary>
        public bool StartRecognizingEx(Action<SpeechToTextRecognizeResult> resultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyCallback)
        {
            // Remove before add, so starting again with the same delegate does not register it
            // twice and fire it twice per result.
            onRecognizeCallback -= resultCallback;
            onRecognizeCallback += resultCallback;
            startedResultCallback = resultCallback;
            onProcessingNotifyCallback -= notifyCallback;
            onProcessingNotifyCallback += notifyCallback;
            startedNotifyCallback = notifyCallback;
            // If the start fails, the callbacks added above stay registered until a successful
            // stop or an explicit unregister.
            if (recognitionHandler.StartRecognizingEx(OnRecognition, OnProcessingNotify))
            {
                isCallbackRegistered = true;
                return true;
            }
            return false;
        }

        public bool StopRecognizing()
        {
            if (recognitionHandler.StopRecognizing(OnRecognition))
            {
                Debug.Log("[SpeechToTextRecognition] stop recognizing success");
                isCallbackRegistered = false;
                // Subtracting a null or absent delegate changes nothing, so a stop without a prior
                // StartRecognizingEx leaves the lists as they are.
                onRecognizeCallback -= startedResultCallback;
                onProcessingNotifyCallback -= startedNotifyCallback;
                return true;
            }
            Debug.Log("[SpeechToTextRecognition] stop recognizing fail");
            return false;
        }

        /// <summary>
        /// Stop, and still recognize what was said before the stop for the given callbacks
        /// </summary>
        public bool StopRecognizing(Action<SpeechToTextRecognizeResult> lastResultCallback, Action<SpeechToTextHandlerProcessingResponse> lastNotifyCallback)
        {
            // The speech recorded before the stop goes to the last callbacks, not through this
            // object's lists.
            if (recognitionHandler.StopRecognizing(OnRecognition, lastResultCallback, lastNotifyCallback))
            {
                isCallbackRegistered = false;
                onRecognizeCallback -= startedResultCallback;
                onProcessingNotifyCallback -= startedNotifyCallback;
                return true;
            }
            return false;
        }

        public bool SetLanguage(LanguageCode language)
        {
            return recognitionHandler.SetLanguage(language);
        }

        public void SetAlternativeLanguage(List<LanguageCode> languages)
        {
            recognitionHandler.SetAlternativeLanguage(languages);
        }

        public LanguageCode GetCurrentLanguage()
        {
            return recognitionHandler.GetCurrentLanguage();
        }

        public LanguageCode[] GetSupportedLanguages()
        {
            return recognitionHandler.GetSupprtedLanguages();
        }

        public bool IsLanguageSupport(LanguageCode queryLanguage)
        {
            return recognitionHandler.IsLanguageSupport(queryLanguage);
        }

        public bool IsSupportKeywordRecognize()
        {
            return recognitionHandler.IsSupportKeywordRecognize();
        }

        public void AddKeyword(string keyword)
        {
            recognitionHandler.AddKeyword(keyword);
        }

        /// <summary>
        /// Stops the handler and detaches from its stop event; the callback lists of this object
        /// are kept.
        /// </summary>
        public void Destroy()
        {
            if (recognitionHandler == null)
            {
                Debug.LogError("[SpeechToTextRecognition::Destroy] recognitionHandler is null, abort...");
                return;
            }
            // The stop result is ignored; the detach below happens either way.
            recognitionHandler.StopRecognizing(OnRecognition);
            recognitionHandler.UnregisterHandlerStoppedCallback(OnHandlerStopped);
        }

        public void RegisterCallback(Action<SpeechToTextRecognizeResult> callback)
        {
            onRecognizeCallback += callback;
        }

        public void UnRegisterCallback(Action<SpeechToTextRecognizeResult> callback)
        {
            onRecognizeCallback -= callback;
        }

        public void RegisterHandlerProcessingNotifyCallback(Action<SpeechToTextHandlerProcessingResponse> callback)
        {
            onProcessingNotifyCallback += callback;
        }

        public void UntegisterHandlerProcessingNotifyCallback(Action<SpeechToTextHandlerProcessingResponse> callback)
        {
            onProcessingNotifyCallback -= callback;
        }

        public void RegisterHandlerStoppedCallback(Action<SpeechToTextHandlerStopResponse> callback)
        {
            onHandlerStoppedCallback += callback;
        }

        public void UnregisterHandlerStoppedCallback(Action<SpeechToTextHandlerStopResponse> callback)
        {
            onHandlerStoppedCallback -= callback;
        }

        /// <summary>
        /// Reports whether this object started recognizing, not whether the handler runs; see
        /// IsHandlerRunning.
        /// </summary>
        public bool IsEnable()
        {
            return isCallbackRegistered;
        }

        public bool IsHandlerRunning()
        {
            if (recognitionHandler == null)
            {
                Debug.Log("[SpeechToTextRecognition] recognitionHandler is null, abort...");
                return false;
            }
            return recognitionHandler.IsRunning();
        }

        /// <summary>
        /// With no result callback registered the result is only logged.
        /// </summary>
        private void OnRecognition(SpeechToTextRecognizeResult result)
        {
            if (onRecognizeCallback != null)
            {
                onRecognizeCallback(result);
            }
            else
            {
                Debug.Log("[SpeechToTextRecognition::OnRecognition] callback is null");
            }
        }

        private void OnProcessingNotify(SpeechToTextHandlerProcessingResponse response)
        {
            onProcessingNotifyCallback?.Invoke(response);
        }

        /// <summary>
        /// The handler stopped on its own, e.g. on Timeout; the flag is cleared before listeners
        /// run, so one that checks IsEnable sees false.
        /// </summary>
        private void OnHandlerStopped(SpeechToTextHandlerStopResponse response)
        {
            Debug.LogFormat("[SpeechToTextRecognition::OnHandlerStopped] reason: {0}, message: {1}", response.reason, response.message);
            isCallbackRegistered = false;
            onHandlerStoppedCallback?.Invoke(response);
        }
    }
}
