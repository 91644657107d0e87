using UnityEngine;
using VRPrototype.VoiceRecognition.Utilities;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// A component with its own speech to text machine of one method, registered while the component lives
    /// </summary>
    public abstract class SpeechToTextRecognitionProxyComponent : MonoBehaviour
    {
        private string machineId;
        private SpeechToTextRecognition speechToTextRecognition;

        protected abstract SpeechToTextRecognitionMethod Method { get; }

        public SpeechToTextRecognition SpeechToTextRecognition
        {
            get
            {
                // Lazy registration covers access before this component's Awake ran, e.g. from
                // another component's Awake.
                if (speechToTextRecognition == null)
                {
                    Register();
                }
                return speechToTextRecognition;
            }
        }

        protected virtual void Awake()
        {
            Register();
        }

        protected virtual void OnDestroy()
        {
            // Skipped when no manager instance exists.
            if (speechToTextRecognition != null && SceneMonoSingleton<SpeechToTextRecognitionManager>.HasInstance)
            {
                SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.UnregisterMachine(machineId);
            }
            speechToTextRecognition = null;
        }

        private void Register()
        {
            if (speechToTextRecognition != null)
            {
                return;
            }
            // Unique among live objects, so each component gets its own machine; on failure the
            // recognition stays null and the next property access tries again.
            machineId = GetInstanceID().ToString();
            if (!SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.RegisterMachine(machineId, Method, out speechToTextRecognition))
            {
                Debug.LogErrorFormat("[SpeechToTextRecognitionProxyComponent::Register] {0} machine not available", Method);
            }
        }
    }
}
