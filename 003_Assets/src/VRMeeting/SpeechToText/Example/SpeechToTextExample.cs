/*
 * Shows push-to-talk speech recognition from the keyboard. Awake adds a LocalSpeechToTextDevice to
 * this object. Pressing Space publishes a start event with the chosen language, and releasing it
 * publishes a stop event. Results come back as LocalSpeechToTextRecognizeEvent, and OnRecognize
 * logs the text and confidence of the first alternative once a result is final.
 */
using UnityEngine;
using VRPrototype.VoiceRecognition.Definitions;
using VRMeeting.Events.SpeechToText;
using common = CommonComponent;

namespace VRMeeting.SpeechToText.Example
{
    public class SpeechToTextExample : MonoBehaviour
    {
        [SerializeField]
        private LanguageCode languageCode;

        private void Awake()
        {
            // add local device 
            gameObject.AddComponent<LocalSpeechToTextDevice>();
        }

        private void OnEnable() 
        {
            common.EventBus.StartListeningEvent<LocalSpeechToTextRecognizeEvent>(OnRecognize);
        }
        private void OnDisable() 
        {
            common.EventBus.StopListeningEvent<LocalSpeechToTextRecognizeEvent>(OnRecognize);
        }


        private void Update() 
        {
            // Because of the else-if, a press and a release detected in the same frame send only
            // the start event.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                common.EventBus.TriggerEvent(new LocalStartSpeechToTextEvent(languageCode));
            }
            else if (Input.GetKeyUp(KeyCode.Space))
            {
                common.EventBus.TriggerEvent(new LocalStopSpeechToTextEvent());
            }
        }


        private void OnRecognize(LocalSpeechToTextRecognizeEvent eventArg)
        {
            // the speech to text result
            var result = eventArg.result;
            // Interim results are only logged. The text is read only once final is true and at
            // least one alternative exists.
            Debug.LogFormat("[OnRecognize] isFinal: {0}", result.final);

            // wait for the result is finish
            if (result.final == true && result.alternatives.Length != 0)
            {
                // get the message (choose the first alternative)
                float bestConfidence = result.alternatives[0].confidence;
                string message = result.alternatives[0].text;

                Debug.LogFormat("[OnRecognize] confidence: {0}, message: {1}", bestConfidence, message);
            }
        }
    }
}
