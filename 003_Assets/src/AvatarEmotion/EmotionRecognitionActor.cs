/*
 * Base class that connects an avatar component to a speech emotion recognizer owned by the scene's
 * EmotionRecognitionManager. InitRecognizer registers a machine under this object's instance ID,
 * fed by either an AudioSource or an AudioRingBuffer. It hooks results to the abstract
 * OnRecognition and a stop callback that only logs, then sets the subclass's language. isInit
 * enforces the order: initialize once, then DestroyRecognizer removes the callbacks and the
 * machine. After that, InitRecognizer can run again.
 */
using UnityEngine;
using VRPrototype.VoiceRecognition.EmotionRecognitionService;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRPrototype.VoiceRecognition.Utilities;
using VRPrototype.VoiceRecognition.Definitions;

namespace AvatarEmotion
{
    public abstract class EmotionRecognitionActor : AvatarEmotionBase
    {
        protected abstract EmotionRecognitionMethod recognitionMethod { get; }

        protected abstract SpeechToTextRecognitionMethod speechToTextMethod { get; }

        protected abstract LanguageCode language { get; }

        /// <summary>
        /// Filled by the manager through RegisterMachine's out parameter, and meant for use only
        /// while isInit is true.
        /// </summary>
        protected EmotionRecognition emotionRecognition;
        /// <summary>
        /// Set only during initialization, from the recognizer's state at that moment.
        /// </summary>
        protected bool isHandlerRunning;
        protected bool isInit;

        /// <summary>
        /// Key under which the machine is registered; DestroyRecognizer passes it back to remove
        /// that same machine.
        /// </summary>
        private string id;

        protected abstract void OnRecognition(EmotionRecognizeResult result);

        public void InitRecognizer(AudioRingBuffer audioReingBuffer)
        {
            if (isInit)
            {
                Debug.LogWarning($"[EmotionRecognitionActor::InitRecognizer] recognizer is already init, skip");
                return;
            }

            // On failure isInit stays false, so later calls such as StartActing or
            // DestroyRecognizer warn and return.
            if (!RegisterMachine(audioReingBuffer))
            {
                Debug.LogError($"[EmotionRecognitionActor::InitRecognizer] fail to register, abort...");
                return;
            }

            RegisterCallback();
            RegisterHandlerStoppedCallback();
            SetLanguage();
            isHandlerRunning = emotionRecognition.IsHandlerRunning();
            isInit = true;
            Debug.Log($"[EmotionRecognitionActor::InitRecognizer] init recognizer success");
        }

        public void InitRecognizer(AudioSource audioSource = null)
        {
            if (isInit)
            {
                Debug.LogWarning($"[EmotionRecognitionActor::InitRecognizer] recognizer is already init, skip");
                return;
            }

            if (!RegisterMachine(audioSource))
            {
                Debug.LogError($"[EmotionRecognitionActor::InitRecognizer] fail to register, abort...");
                return;
            }

            RegisterCallback();
            RegisterHandlerStoppedCallback();
            SetLanguage();
            isHandlerRunning = emotionRecognition.IsHandlerRunning();
            isInit = true;
            Debug.Log($"[EmotionRecognitionActor::InitRecognizer] init recognizer");
        }

        public void DestroyRecognizer()
        {
            if (!isInit)
            {
                Debug.LogWarning($"[EmotionRecognitionActor::DestroyRecognizer] recognizer not init, abort...");
                return;
            }

            UnregisterCallback();
            UnregisterHandlerStoppedCallback();
            SceneMonoSingleton<EmotionRecognitionManager>.Instance.UnregisterMachine(id);
            // Clearing the flag lets a later InitRecognizer register a fresh machine.
            isInit = false;
            Debug.Log($"[EmotionRecognitionActor::DestroyRecognizer] destroy recognizer success");
        }

        private bool RegisterMachine(AudioSource audioSource)
        {
            // GetInstanceID differs between live objects, so each actor gets its own machine key.
            id = GetInstanceID().ToString();

            // Passes the subclass's chosen methods, and the manager returns the recognizer through
            // emotionRecognition.
            return SceneMonoSingleton<EmotionRecognitionManager>.Instance.RegisterMachine(
                id,
                recognitionMethod,
                out emotionRecognition,
                false,
                audioSource,
                speechToTextMethod,
                false);
        }

        private bool RegisterMachine(AudioRingBuffer audioRingBuffer)
        {
            id = GetInstanceID().ToString();

            return SceneMonoSingleton<EmotionRecognitionManager>.Instance.RegisterMachine(
                id,
                recognitionMethod,
                out emotionRecognition,
                audioRingBuffer,
                false,
                true,
                25600);
        }

        private void RegisterCallback()
        {
            emotionRecognition.RegisterCallback(OnRecognition);
        }

        private void UnregisterCallback()
        {
            // Removal relies on delegate equality, which compares target and method, so this
            // matches the delegate added in RegisterCallback.
            emotionRecognition.UnRegisterCallback(OnRecognition);
        }

        private void SetLanguage()
        {
            emotionRecognition.SetLanguage(language);
            Debug.LogFormat("[EmotionRecognitionActor] Get current langauge settings: {0}",
                    emotionRecognition.GetCurrentLanguage());
        }

        private void RegisterHandlerStoppedCallback()
        {
            emotionRecognition.RegisterHandlerStoppedCallback(OnHandlerStopped);
        }

        private void UnregisterHandlerStoppedCallback()
        {
            emotionRecognition.UnregisterHandlerStoppedCallback(OnHandlerStopped);
        }

        /// <summary>
        /// Only logs the reason and message; neither isInit nor isHandlerRunning changes here.
        /// </summary>
        private void OnHandlerStopped(EmotionRecognizeStopResponse response)
        {
            Debug.LogFormat("[EmotionRecognitionActor::OnHandlerStopped] reason: {0}, message: {1}",
                response.reason,
                response.message);
        }
    }
}
