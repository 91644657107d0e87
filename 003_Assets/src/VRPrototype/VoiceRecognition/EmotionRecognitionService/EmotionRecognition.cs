/*
 * Wraps an EmotionRecognitionHandler and relays its output to its own subscribers. Start, stop and
 * language calls are forwarded to the handler. The private OnRecognition is handed to the handler
 * as its result callback and fans each result out to whatever was added through RegisterCallback.
 * The constructor subscribes OnHandlerStopped at once, so stop notifications reach subscribers
 * here even before recognition starts. isCallbackRegistered mirrors whether the last successful
 * handler call was a start or a stop, and Destroy detaches both hooks from the handler.
 */
using UnityEngine;
using VR = VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    public class EmotionRecognition
    {
        private EmotionRecognitionHandler recognitionHandler;
        private System.Action<EmotionRecognizeResult> onRecognizeCallback;
        /// <summary>
        /// True only after the handler accepted OnRecognition, and false again after a successful
        /// stop. Failed calls and Destroy leave it as it was, and IsEnable reports it.
        /// </summary>
        private bool isCallbackRegistered;
        System.Action<EmotionRecognizeStopResponse> onHandlerStoppedCallback;

        /// <summary>
        /// The handler must be non-null here, because it is dereferenced immediately to hook the
        /// stop notification.
        /// </summary>
        public EmotionRecognition(EmotionRecognitionHandler handler)
        {
            this.recognitionHandler = handler;
            this.recognitionHandler.RegisterHandlerStoppedCallback(this.OnHandlerStopped);
        }

        public bool StartRecognizing()
        {
            // OnRecognition is passed as a fresh delegate each time. Delegates made from the same
            // instance method compare equal, so the later StopRecognizing and Destroy calls can
            // remove the one registered here.
            if(this.recognitionHandler.StartRecognizing(this.OnRecognition))
            {
                Debug.Log("[EmotionRecognition] start recognizing success");
                this.isCallbackRegistered = true;
                return true;
            }
            else
            {
                Debug.Log("[EmotionRecognition] start recognizing fail");
                return false;
            }
        }

        public bool StopRecognizing()
        {
            // If the handler refuses, isCallbackRegistered stays true and IsEnable still reports
            // the recognizer as on.
            if (this.recognitionHandler.StopRecognizing(this.OnRecognition))
            {
                Debug.Log("[EmotionRecognition] stop recognizing success");
                this.isCallbackRegistered = false;
                return true;
            }
            else
            {
                Debug.Log("[EmotionRecognition] stop recognizing fail");
                return false;
            }
        }

        public bool SetLanguage(VR.LanguageCode language)
        {
            return this.recognitionHandler.SetLanguage(language);
        }

        public VR.LanguageCode GetCurrentLanguage()
        {
            return this.recognitionHandler.GetCurrentLanguage();
        }

        public VR.LanguageCode[] GetSupportedLanguages()
        {
            return this.recognitionHandler.GetSupportedLanguages();
        }

        public bool IsLanguageSupport(VR.LanguageCode queryLanguage)
        {
            return this.recognitionHandler.IsLanguageSupport(queryLanguage);
        }

        /// <summary>
        /// Stops and unhooks this wrapper from the handler, but keeps the subscribers registered
        /// here and does not reset isCallbackRegistered.
        /// </summary>
        public void Destroy()
        {
            if (this.recognitionHandler != null)
            {
                Debug.Log("[EmotionRecognition::Destroy] destroy started...");
                this.recognitionHandler.StopRecognizing(this.OnRecognition);
                this.recognitionHandler.UnregisterHandlerStoppedCallback(this.OnHandlerStopped);
            }
            else
            {
                Debug.LogError("[EmotionRecognition::Destroy] recognitionHandler is null, abort...");
            }
        }

        /// <summary>
        /// Multicast: adding the same callback twice makes it run twice per result, and each
        /// UnRegisterCallback removes one copy.
        /// </summary>
        public void RegisterCallback(System.Action<EmotionRecognizeResult> callback)
        {
            this.onRecognizeCallback += callback;
        }

        public void UnRegisterCallback(System.Action<EmotionRecognizeResult> callback)
        {
            this.onRecognizeCallback -= callback;
        }

        public void RegisterHandlerStoppedCallback(System.Action<EmotionRecognizeStopResponse> callback)
        {
            this.onHandlerStoppedCallback += callback;
        }

        public void UnregisterHandlerStoppedCallback(System.Action<EmotionRecognizeStopResponse> callback)
        {
            this.onHandlerStoppedCallback -= callback;
        }

        public bool IsEnable()
        {
            return this.isCallbackRegistered;
        }

        /// <summary>
        /// This can differ from IsEnable: the handler may stop on its own, or keep running for
        /// other callers after this wrapper stops.
        /// </summary>
        public bool IsHandlerRunning()
        {
            if(this.recognitionHandler == null)
            {
                Debug.Log("[EmotionRecognition] recognitionHandler is null, abort...");
                return false;
            }
            return this.recognitionHandler.IsRunning();
        }

        /// <summary>
        /// Called by the handler for each result. With no subscribers the result is only logged and
        /// then dropped.
        /// </summary>
        private void OnRecognition(EmotionRecognizeResult result)
        {
            if (this.onRecognizeCallback != null)
            {
                this.onRecognizeCallback(result);
            }
            else
            {
                Debug.Log("[EmotionRecognition::OnRecognition] callback is null");
            }
        }

        /// <summary>
        /// Logs the reason before relaying, so the stop is visible even when nobody subscribed.
        /// </summary>
        private void OnHandlerStopped(EmotionRecognizeStopResponse response)
        {
            Debug.LogFormat("[EmotionRecognition::OnHandlerStopped] reason: {0}, message: {1}",
                response.reason, response.message);
            if (this.onHandlerStoppedCallback != null)
            {
                this.onHandlerStoppedCallback(response);
            }
            else
            {
                Debug.Log("[EmotionRecognition::OnHandlerStopped] callback is null");
            }
        }
    }
}
