/*
 * Abstract component that defines the emotion recognizer contract: start and stop with a result
 * callback, running state, and language selection. It holds the multicast result delegate for
 * subclasses to fill and invoke. It also holds the stop-notification delegate, which subclasses
 * raise through OnHandlerStopped with a reason and a message.
 */
using UnityEngine;
using System;
using VR = VRPrototype.VoiceRecognition.Definitions;
namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    public abstract class EmotionRecognitionHandler : MonoBehaviour
    {
        /// <summary>
        /// Subclasses add and remove entries here in StartRecognizing and StopRecognizing. Whether
        /// it is null decides, in the non-streaming subclass, when streaming ends.
        /// </summary>
        protected Action<EmotionRecognizeResult> onEmotionRecognizeCallback;
        protected Action<EmotionRecognizeStopResponse> onHandlerStoppedCallback;

        public abstract bool StartRecognizing(Action<EmotionRecognizeResult> callback);

        public abstract bool StopRecognizing(Action<EmotionRecognizeResult> callback);

        public abstract bool IsRunning();

        public abstract bool SetLanguage(VR.LanguageCode language);

        public abstract VR.LanguageCode GetCurrentLanguage();

        public abstract VR.LanguageCode[] GetSupportedLanguages();

        public abstract bool IsLanguageSupport(VR.LanguageCode queryLanguge);

        public void RegisterHandlerStoppedCallback(Action<EmotionRecognizeStopResponse> callback)
        {
            this.onHandlerStoppedCallback += callback;
        }

        public void UnregisterHandlerStoppedCallback(Action<EmotionRecognizeStopResponse> callback)
        {
            this.onHandlerStoppedCallback -= callback;
        }

        /// <summary>
        /// Builds the response only when someone is listening. With no subscribers the stop goes
        /// unreported.
        /// </summary>
        protected void OnHandlerStopped(EmotionRecognizeHandlerStopReason stopReason, string msg)
        {
            if(this.onHandlerStoppedCallback == null)
            {
                return;
            }

            EmotionRecognizeStopResponse response = new EmotionRecognizeStopResponse()
            {
                reason = stopReason,
                message = msg
            };

            this.onHandlerStoppedCallback(response);
        }
    }
}
