using System;
using System.Collections.Generic;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Continuous recognition of the default microphone with the Azure AI Speech service.
    /// The subscription key and region come from the license config (VRMeetingLicenseManager, azureSpeech).
    /// The service raises its events on its own threads; the callbacks are run on the main thread in Update.
    /// </summary>
    public class AzureAiSpeechRecognizer : MonoBehaviour
    {
        /// <summary>
        /// Falls back to this when SetLanguageCode gets null or empty; read only when
        /// StartListening builds the config.
        /// </summary>
        private string languageCode = "en-US";
        private SpeechRecognizer recognizer = null;

        /// <summary>
        /// All callbacks are invoked only from Update, on the main thread, never from the service's
        /// event threads.
        /// </summary>
        private Action<string> interimResultCallback;
        private Action<string> finalResultCallback;
        private Action startListeningCallback;
        private Action stopListeningCallback;

        private readonly object pendingLock = new object();
        private readonly Queue<Action> pendingActions = new Queue<Action>();


        public void AddInterimResultCallback(Action<string> inCb) { interimResultCallback += inCb; }
        public void RemoveInterimResultCallback(Action<string> inCb) { interimResultCallback -= inCb; }
        public void AddFinalResultCallback(Action<string> inCb) { finalResultCallback += inCb; }
        public void RemoveFinalResultCallback(Action<string> inCb) { finalResultCallback -= inCb; }
        public void AddStartListeningCallback(Action inCb) { startListeningCallback += inCb; }
        public void RemoveStartListeningCallback(Action inCb) { startListeningCallback -= inCb; }
        public void AddStopListeningCallback(Action inCb) { stopListeningCallback += inCb; }
        public void RemoveStopListeningCallback(Action inCb) { stopListeningCallback -= inCb; }

        // Takes effect from the next StartListening.
        public void SetLanguageCode(string inLanguageCode)
        {
            Debug.Log("[AzureAiSpeechRecognizer][SetLanguageCode] " + inLanguageCode);
            languageCode = string.IsNullOrEmpty(inLanguageCode) ? "en-US" : inLanguageCode;
        }

        public void StartListening()
        {
            // A non-null recognizer means a session is active or starting; only one exists at a
            // time.
            if (null != recognizer)
            {
                Debug.LogWarning("[AzureAiSpeechRecognizer][StartListening] Already listening");
                return;
            }

            VRMeeting.VRMeetingLicenseManager.AzureSpeechLicense theLicense = CommonComponent.ManagerComponent<VRMeeting.VRMeetingLicenseManager>.Instance.LicenseData.azureSpeech;
            if (null == theLicense || string.IsNullOrEmpty(theLicense.subscriptionKey) || string.IsNullOrEmpty(theLicense.region))
            {
                Debug.LogError("[AzureAiSpeechRecognizer][StartListening] No Azure speech subscription key or region in the license config");
                // Listeners still get a stop notification although no session was created; it runs
                // on the next Update.
                Enqueue(() => stopListeningCallback?.Invoke());
                return;
            }

            SpeechConfig theConfig = SpeechConfig.FromSubscription(theLicense.subscriptionKey, theLicense.region);
            theConfig.SpeechRecognitionLanguage = languageCode;

            recognizer = new SpeechRecognizer(theConfig, AudioConfig.FromDefaultMicrophoneInput());
            recognizer.SessionStarted += OnSessionStarted;
            recognizer.SessionStopped += OnSessionStopped;
            recognizer.Recognizing += OnRecognizing;
            recognizer.Recognized += OnRecognized;
            recognizer.Canceled += OnCanceled;

            // The continuation runs off the main thread, so it only enqueues. StopListening is
            // queued before the stop callback so the recognizer is released first.
            recognizer.StartContinuousRecognitionAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError("[AzureAiSpeechRecognizer][StartListening] " + task.Exception.GetBaseException().Message);
                    Enqueue(StopListening);
                    Enqueue(() => stopListeningCallback?.Invoke());
                }
            });
        }

        public void StopListening()
        {
            if (null == recognizer)
            {
                return;
            }

            // Cleared at once so a StartListening right after can create a new recognizer while
            // this one is still stopping.
            SpeechRecognizer theRecognizer = recognizer;
            recognizer = null;
            theRecognizer.StopContinuousRecognitionAsync().ContinueWith(task =>
            {
                // Handlers stay attached until the stop completes, so events raised while stopping
                // are still forwarded.
                theRecognizer.SessionStarted -= OnSessionStarted;
                theRecognizer.SessionStopped -= OnSessionStopped;
                theRecognizer.Recognizing -= OnRecognizing;
                theRecognizer.Recognized -= OnRecognized;
                theRecognizer.Canceled -= OnCanceled;
                theRecognizer.Dispose();
            });
        }

        private void OnSessionStarted(object sender, SessionEventArgs e)
        {
            Enqueue(() => startListeningCallback?.Invoke());
        }

        private void OnSessionStopped(object sender, SessionEventArgs e)
        {
            Enqueue(() => stopListeningCallback?.Invoke());
        }

        private void OnRecognizing(object sender, SpeechRecognitionEventArgs e)
        {
            // Text is copied on the service thread so the queued closure does not read the event
            // args later.
            string theText = e.Result.Text;
            Enqueue(() => interimResultCallback?.Invoke(theText));
        }

        private void OnRecognized(object sender, SpeechRecognitionEventArgs e)
        {
            // Only recognized speech is forwarded; other reasons such as no match are dropped.
            if (ResultReason.RecognizedSpeech != e.Result.Reason)
            {
                return;
            }
            string theText = e.Result.Text;
            Enqueue(() => finalResultCallback?.Invoke(theText));
        }

        private void OnCanceled(object sender, SpeechRecognitionCanceledEventArgs e)
        {
            if (CancellationReason.Error == e.Reason)
            {
                Debug.LogError("[AzureAiSpeechRecognizer][OnCanceled] " + e.ErrorDetails);
            }
            // Any cancellation ends listening; the StopListening call runs later on the main
            // thread.
            Enqueue(StopListening);
        }

        private void Enqueue(Action inAction)
        {
            lock (pendingLock)
            {
                pendingActions.Enqueue(inAction);
            }
        }

        void Update()
        {
            while (true)
            {
                Action theAction;
                // Each action runs outside the lock so service threads can keep enqueuing while
                // callbacks run. Actions queued meanwhile run in the same Update.
                lock (pendingLock)
                {
                    if (0 == pendingActions.Count)
                    {
                        break;
                    }
                    theAction = pendingActions.Dequeue();
                }
                theAction();
            }
        }

        void OnDestroy()
        {
            // Nothing queued after this runs, since Update stops with the component.
            StopListening();
        }
    }
}
