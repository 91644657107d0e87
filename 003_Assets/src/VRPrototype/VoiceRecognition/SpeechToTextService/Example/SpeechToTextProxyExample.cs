/*
 * Demo that adds its own speech-to-text proxy component to this GameObject, chosen by
 * recognitionMethod, and drives it from the space key or the isStart toggle. OnEnable first
 * creates or re-enables the proxy. It then adds keywords, hooks result, stop and processing
 * callbacks, sets the language, and records the running state. Every step after Init dereferences
 * the proxy, so Init must leave one in place. OnDisable unhooks the callbacks and destroys the
 * proxy component, and the next enable builds a new one.
 */
using UnityEngine;

namespace VRPrototype.VoiceRecognition.SpeechToTextService.Example
{
    public class SpeechToTextProxyExample : MonoBehaviour
    {
        /// <summary>
        /// When checked, this behaves like holding space on every frame, keeping recognition on.
        /// </summary>
        [SerializeField]
        private bool isStart;
        [SerializeField]
        private SpeechToTextRecognitionMethod recognitionMethod;
        [SerializeField]
        private VRPrototype.VoiceRecognition.Definitions.LanguageCode language;
        [SerializeField]
        private string[] keywords;
        /// <summary>
        /// Created by Init; after OnDisable destroys it, Unity's null comparison treats it as null.
        /// </summary>
        private SpeechToTextRecognitionProxyComponent speechToTextRecognitionProxy;

        private bool isHandlerRunning;

        private void OnEnable()
        {
            this.Init();
            this.RegisterKeywords();
            this.RegisterCallback();
            this.RegisterHandlerStoppedCallback();
            this.RegisterHandlerProcessingNotifyCallback();
            this.SetLanguage();
            // Taken as a snapshot so the first Update does not log a spurious change.
            this.isHandlerRunning = this.speechToTextRecognitionProxy.SpeechToTextRecognition.IsHandlerRunning();
        }

        private void OnDisable()
        {
            this.UnregisterCallback();
            this.UnregisterHandlerStoppedCallback();
            this.UnregisterHandlerProcessingNotifyCallback();
            // Unity defers the destruction to the end of the frame. After that the reference
            // compares null, so the next Init adds a fresh proxy.
            Destroy(speechToTextRecognitionProxy);
        }

        private void Update()
        {
            // The IsEnable checks on both branches make start and stop fire only on a transition,
            // not every frame.
            if (Input.GetKey(KeyCode.Space) || isStart)
            {
                if (!this.speechToTextRecognitionProxy.SpeechToTextRecognition.IsEnable())
                {
                    this.speechToTextRecognitionProxy.SpeechToTextRecognition.StartRecognizing();
                    Debug.Log("[SpeechToTextProxyExample] recognizer started");
                }
            }
            else
            {
                if(this.speechToTextRecognitionProxy.SpeechToTextRecognition.IsEnable())
                {
                    // Unlike the start call, stop is given this component's result and
                    // processing-notify handlers.
                    this.speechToTextRecognitionProxy.SpeechToTextRecognition.StopRecognizing(this.OnRecognition, this.OnHandlerProcessingNotify);
                    Debug.Log("[SpeechToTextProxyExample] recognizer stopped");
                }
            }

            // Logs only when the handler's running state differs from the last value seen.
            if(this.isHandlerRunning != this.speechToTextRecognitionProxy.SpeechToTextRecognition.IsHandlerRunning())
            {
                this.isHandlerRunning = this.speechToTextRecognitionProxy.SpeechToTextRecognition.IsHandlerRunning();
                Debug.Log("[SpeechToTextProxyExample] recognizer handler status changed: " + this.isHandlerRunning);
            }
        }

        /// <summary>
        /// An existing but disabled proxy is simply re-enabled and kept. If the proxy is null,
        /// destroyed, or still enabled, a new component of the selected type is added. Any method
        /// not listed leaves the field unchanged, possibly null.
        /// </summary>
        private void Init()
        {
            if(this.speechToTextRecognitionProxy != null)
            {
                if(!this.speechToTextRecognitionProxy.enabled)
                {
                    this.speechToTextRecognitionProxy.enabled = true;
                    return;
                }
            }

            switch (this.recognitionMethod)
            {
                case SpeechToTextRecognitionMethod.IBMWatsonStreaming:
                    this.speechToTextRecognitionProxy = gameObject.AddComponent<WatsonStreamingSpeechToTextRecognitionProxy>();
                break;
                case SpeechToTextRecognitionMethod.GoogleNonStreaming:
                    this.speechToTextRecognitionProxy = gameObject.AddComponent<GoogleNonStreamingSpeechToTextProxy>();
                break;
                case SpeechToTextRecognitionMethod.IBMWatsonNonStreaming:
                    this.speechToTextRecognitionProxy = gameObject.AddComponent<WatsonNonStreamingSpeechToTextProxy>();
                    break;
                default:
                break;
            }
        }

        /// <summary>
        /// Keywords are added only after Init, and only if the chosen method supports them;
        /// otherwise they are skipped with a log.
        /// </summary>
        private void RegisterKeywords()
        {
            if(this.keywords == null)
            {
                return;
            }

            if(this.keywords.Length == 0)
            {
                return;
            }

            if(!this.speechToTextRecognitionProxy.SpeechToTextRecognition.IsSupportKeywordRecognize())
            {
                Debug.Log("[SpeechToTextProxyExample] recognition method does not support keyword, abort...");
                return;
            }

            for(int i = 0; i < this.keywords.Length; ++i)
            {
                this.speechToTextRecognitionProxy.SpeechToTextRecognition.AddKeyword(this.keywords[i]);
            }
            Debug.Log("[SpeechToTextProxyExample] keyword added");
        }

        private void RegisterCallback()
        {
            // The same method group is used here and in UnregisterCallback, so the removal matches
            // this registration.
            this.speechToTextRecognitionProxy.SpeechToTextRecognition.RegisterCallback(this.OnRecognition);
        }

        private void UnregisterCallback()
        {
            this.speechToTextRecognitionProxy.SpeechToTextRecognition.UnRegisterCallback(this.OnRecognition);
        }

        /// <summary>
        /// The return value of SetLanguage is ignored. The log reads back the current language,
        /// which shows whether the requested one took effect.
        /// </summary>
        private void SetLanguage()
        {
            this.speechToTextRecognitionProxy.SpeechToTextRecognition.SetLanguage(this.language);
            Debug.LogFormat("[SpeechToTextProxyExample] Get current langauge settings: {0}", this.speechToTextRecognitionProxy.SpeechToTextRecognition.GetCurrentLanguage());
        }

        /// <summary>
        /// The GameObject name is logged with each line so output from several instances can be
        /// told apart. Alternatives are read without a null check, while keywords are checked.
        /// </summary>
        private void OnRecognition(SpeechToTextRecognizeResult result)
        {
            Debug.LogFormat("[SpeechToTextProxyExample] {0} result final: {1}, keyword exist: {2}",
                this.gameObject.name,
                result.final, result.keywordExist);
            for (int i = 0; i < result.alternatives.Length; ++i)
            {
                Debug.LogFormat("[SpeechToTextProxyExample] {0} alternative confidence: {1}, text: {2}",
                    this.gameObject.name,
                    result.alternatives[i].confidence,
                    result.alternatives[i].text);
            }

            if (result.keywords == null)
            {
                Debug.LogFormat("[SpeechToTextProxyExample] {0} keywords is null", this.gameObject.name);
                return;
            }
            if (result.keywords.Length == 0)
            {
                Debug.LogFormat("[SpeechToTextProxyExample] {0} keywords length is 0", this.gameObject.name);
                return;
            }

            for (int i = 0; i < result.keywords.Length; ++i)
            {
                Debug.LogFormat("[SpeechToTextProxyExample] {0} keyword confidence: {1}, text: {2}",
                    this.gameObject.name,
                    result.keywords[i].confidence,
                    result.keywords[i].text);
            }
        }

        private void RegisterHandlerStoppedCallback()
        {
            // Paired with UnregisterHandlerStoppedCallback using the same method group, so
            // OnDisable removes exactly this entry.
            this.speechToTextRecognitionProxy.SpeechToTextRecognition.
                RegisterHandlerStoppedCallback(this.OnHandlerStopped);
        }

        private void UnregisterHandlerStoppedCallback()
        {
            this.speechToTextRecognitionProxy.SpeechToTextRecognition.
                UnregisterHandlerStoppedCallback(this.OnHandlerStopped);
        }

        private void RegisterHandlerProcessingNotifyCallback()
        {
            // Paired with UnregisterHandlerProcessingNotifyCallback using the same method group,
            // so OnDisable removes exactly this entry.
            this.speechToTextRecognitionProxy.SpeechToTextRecognition.
                RegisterHandlerProcessingNotifyCallback(this.OnHandlerProcessingNotify);
        }

        private void UnregisterHandlerProcessingNotifyCallback()
        {
            this.speechToTextRecognitionProxy.SpeechToTextRecognition.
                UntegisterHandlerProcessingNotifyCallback(this.OnHandlerProcessingNotify);
        }

        /// <summary>
        /// Only logs the reason and message. The running-state change itself is picked up by
        /// polling in Update.
        /// </summary>
        private void OnHandlerStopped(SpeechToTextHandlerStopResponse response)
        {
            Debug.LogFormat("[SpeechToTextProxyExample::OnHandlerStopped] reason: {0}, message: {1}", response.reason, response.message);
        }

        /// <summary>
        /// Logs each processing notification with the GameObject name and its reason.
        /// </summary>
        private void OnHandlerProcessingNotify(SpeechToTextHandlerProcessingResponse response)
        {
            Debug.LogFormat("[SpeechToTextProxyExample::OnHandlerProcessingNotify] {0} reason: {1}", this.gameObject.name, response.reason);
        }
    }
}
