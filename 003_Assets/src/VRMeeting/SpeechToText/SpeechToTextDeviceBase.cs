using UnityEngine;
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.SpeechToText
{
    /// <summary>
    /// A speech to text device: sets up its own recognition machine of the chosen service on Awake,
    /// passes the machine's results and processing notifications to the subclass, and frees the machine on destroy.
    /// </summary>
    public abstract class SpeechToTextDeviceBase : MonoBehaviour
    {
        [SerializeField]
        protected SpeechToTextRecognitionMethod speechToTextMethod = SpeechToTextRecognitionMethod.GoogleNonStreaming;

        protected SpeechToTextRecognition speechToTextRecognition;

        private string machineId;

        protected virtual void Awake()
        {
            // Type name plus instance ID gives each component its own machine id, so two devices
            // of the same type register separately.
            machineId = GetType().Name + "_" + GetInstanceID();
            if (!SpeechToTextRecognitionManager.Instance.RegisterMachine(machineId, speechToTextMethod, out speechToTextRecognition))
            {
                Debug.LogError("[SpeechToTextDeviceBase::Awake] Failed to set up the speech to text machine, method: " + speechToTextMethod);
                // Cleared on failure so OnDestroy does not unregister a machine that was never
                // registered.
                machineId = null;
                return;
            }
            speechToTextRecognition.RegisterCallback(OnRecognition);
            speechToTextRecognition.RegisterHandlerProcessingNotifyCallback(OnHandlerProcessingNotify);
        }

        protected virtual void OnDestroy()
        {
            if (speechToTextRecognition != null)
            {
                speechToTextRecognition.UnRegisterCallback(OnRecognition);
                speechToTextRecognition.UntegisterHandlerProcessingNotifyCallback(OnHandlerProcessingNotify);
            }
            // Skipped when the manager no longer exists, as can happen when objects are destroyed
            // during shutdown.
            if (machineId != null && SpeechToTextRecognitionManager.HasInstance)
            {
                SpeechToTextRecognitionManager.Instance.UnregisterMachine(machineId);
            }
            speechToTextRecognition = null;
            machineId = null;
        }

        // A recognized text.
        protected abstract void OnRecognition(SpeechToTextRecognizeResult result);

        // The service's processing state.
        protected abstract void OnHandlerProcessingNotify(SpeechToTextHandlerProcessingResponse response);
    }
}
