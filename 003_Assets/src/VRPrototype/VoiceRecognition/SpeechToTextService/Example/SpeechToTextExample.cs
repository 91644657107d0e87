/*
 * Demo that drives the scene's default speech-to-text recognition from the space key: holding the
 * key starts recognizing and releasing it stops. On Start it registers a result logger, then adds
 * the inspector keywords if the recognizer supports keywords. Each frame it also polls whether the
 * handler is running and logs only when that state changes. Every result is logged with its
 * alternatives and any matched keywords.
 */
using UnityEngine;
using VRPrototype.VoiceRecognition.Utilities;

namespace VRPrototype.VoiceRecognition.SpeechToTextService.Example
{
    public class SpeechToTextExample : MonoBehaviour
    {
        [SerializeField]
        private string[] keywords;

        /// <summary>
        /// Last observed handler state, kept so a change is logged once rather than every frame.
        /// </summary>
        private bool isHandlerRunning;

        private void Start()
        {
            VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance
                .DefaultRecognition.RegisterCallback(this.OnRecognition);
            this.RegisterKeyword();
        }

        private void Update()
        {
            // GetKey is true on every frame the key is held. The IsEnable check keeps
            // StartRecognizing from being called again while the recognizer is already on.
            if (Input.GetKey(KeyCode.Space))
            {
                if (!VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance
                    .DefaultRecognition.IsEnable())
                {
                    VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance
                        .DefaultRecognition.StartRecognizing();
                    Debug.Log("[SpeechToTextExample] recognizer started");
                }
            }
            else
            {
                if (VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance
                    .DefaultRecognition.IsEnable())
                {
                    VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance
                        .DefaultRecognition.StopRecognizing();
                    Debug.Log("[SpeechToTextExample] recognizer stopped");
                }
            }

            // The handler can stop independently of the key, for example by itself, so its state
            // is polled rather than inferred from start and stop calls.
            if (this.isHandlerRunning != VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance
                    .DefaultRecognition.IsHandlerRunning())
            {
                this.isHandlerRunning = VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance
                    .DefaultRecognition.IsHandlerRunning();
                Debug.Log("[SpeechToTextExample] recognizer handler status changed: " + this.isHandlerRunning);
            }
        }

        /// <summary>
        /// Exits quietly when there are no keywords or the recognizer does not support keywords.
        /// Otherwise each keyword is added in array order.
        /// </summary>
        private void RegisterKeyword()
        {
            if(this.keywords == null)
            {
                return;
            }

            if(this.keywords.Length == 0)
            {
                return;
            }

            if(!SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.DefaultRecognition.IsSupportKeywordRecognize())
            {
                return;
            }
            for(int i = 0; i < this.keywords.Length; ++i)
            {
                SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.DefaultRecognition.AddKeyword(this.keywords[i]);
            }
        }

        /// <summary>
        /// Alternatives are read without a null check, while keywords are checked for null and
        /// empty before looping.
        /// </summary>
        private void OnRecognition(SpeechToTextRecognizeResult result)
        {
            Debug.LogFormat("[SpeechToTextExample] result final: {0}, keyword exist: {1}", result.final, result.keywordExist);
            for (int i = 0; i < result.alternatives.Length; ++i)
            {
                Debug.LogFormat("[SpeechToTextExample] alternative confidence: {0}, text: {1}",
                    result.alternatives[i].confidence,
                    result.alternatives[i].text);
            }
            
            if(result.keywords == null)
            {
                Debug.Log("[SpeechToTextExample] keywords is null");
                return;
            }
            if(result.keywords.Length == 0)
            {
                Debug.Log("[SpeechToTextExample] keywords lenght is 0");
                return;
            }

            for (int i = 0; i < result.keywords.Length; ++i)
            {
                Debug.LogFormat("[SpeechToTextExample] keyword confidence: {0}, text: {1}",
                    result.keywords[i].confidence,
                    result.keywords[i].text);
            }
        }
    }
}
