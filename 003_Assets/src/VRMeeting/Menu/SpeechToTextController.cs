/*
 * Drives a speech-to-text submenu. On Start it subscribes two handlers on the EventBus, asks for
 * recognition in the current language, and registers a stop routine on OnDestroyCallback. Final
 * recognized text is added to a buffer that Capture publishes and Clear empties. Processing
 * notifications are shown as status strings in the view. The language toggle switches between
 * English and Chinese and sends the new code each time.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.SpeechToText;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.Definitions;
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Speech to text controller.
    /// </summary>
    public class SpeechToTextController : SubMenuController
    {
        private SpeechToTextView speechToTextView;

        /// <summary>
        /// Starts as the enum's default value. The toggle only moves between en_US and zh_TW, so
        /// any other starting value stays unchanged, though the set-language event is still raised.
        /// </summary>
        private LanguageCode languageCode;

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            this.speechToTextView = view as SpeechToTextView;
        }

        /// <summary>
        /// Starts recognizing.
        /// </summary>
        public void StartRecognizing()
        {
            // Handlers are subscribed before the start event is triggered, so results raised right
            // away by a synchronous dispatch are not missed.
            EventBus.StartListeningEvent<LocalSpeechToTextRecognizeEvent>(OnSpeechToTextRecognize);
            EventBus.StartListeningEvent<LocalSpeechToTextProcessingNotifyEvent>(OnSpeechToTextProcessingNotify);
            EventBus.TriggerEvent(new LocalStartSpeechToTextEvent(languageCode));
        }

        /// <summary>
        /// Stops recognizing.
        /// </summary>
        public void StopRecognizing()
        {
            // The same method groups as in StartRecognizing are passed, so exactly those
            // subscriptions are removed.
            EventBus.StopListeningEvent<LocalSpeechToTextRecognizeEvent>(OnSpeechToTextRecognize);
            EventBus.StopListeningEvent<LocalSpeechToTextProcessingNotifyEvent>(OnSpeechToTextProcessingNotify);
            EventBus.TriggerEvent(new LocalStopSpeechToTextEvent());
        }

        /// <summary>
        /// Each final transcript is added with a newline in front, so the buffer begins with a
        /// newline. For example, results "hi" then "bye" give "\nhi\nbye".
        /// </summary>
        private string textRecorded = string.Empty;
        private void OnSpeechToTextRecognize(LocalSpeechToTextRecognizeEvent textRecognizeEvent)
        {
            // Partial results are dropped. The length check keeps the access to alternatives[0]
            // from going past an empty array, and only the first alternative is ever kept.
            if (!textRecognizeEvent.result.final || textRecognizeEvent.result.alternatives.Length == 0)
            {
                Debug.Log("[SpeechToTextController::OnSpeechToTextRecognize] result is not final, abort...");
                return;
            }
            Debug.LogFormat("[SpeechToTextController::OnSpeechToTextRecognize] confidence: {0}, message: {1}", textRecognizeEvent.result.alternatives[0].confidence, textRecognizeEvent.result.alternatives[0].text);
            this.textRecorded += "\n" + textRecognizeEvent.result.alternatives[0].text;
        }

        private void OnSpeechToTextProcessingNotify(LocalSpeechToTextProcessingNotifyEvent notifyEvent)
        {
            // Any status not listed falls to default and leaves the current status string as it
            // is.
            switch (notifyEvent.response.reason)
            {
                case SpeechToTextHandlerProcessingStatus.VoiceDetected:
                    {
                        this.speechToTextView.StatusString = "Voice detected...";
                        break;
                    }

                case SpeechToTextHandlerProcessingStatus.Recognizing:
                    {
                        this.speechToTextView.StatusString = "Processing speech, please wait...";
                        break;
                    }

                case SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess:
                    {
                        this.speechToTextView.StatusString = "We got a result !!!";
                        break;
                    }

                case SpeechToTextHandlerProcessingStatus.RecognizingNoResult:
                    {
                        this.speechToTextView.StatusString = "Sorry, I dont' understand...";
                        break;
                    }

                case SpeechToTextHandlerProcessingStatus.Silence:
                    {
                        this.speechToTextView.StatusString = "Voice went silence";
                        break;
                    }

                case SpeechToTextHandlerProcessingStatus.RecognizingPartial:
                    {
                        this.speechToTextView.StatusString = "Recognizing part of your speech...";
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// The whole buffer is published without being reset, so a later capture repeats earlier
        /// text unless Clear runs first.
        /// </summary>
        public void Capture()
        {
            Debug.LogFormat("[SpeechToTextController::Capture] text captured: {0}", this.textRecorded);
            EventBus.TriggerEvent(new LocalSpeechToTextCaptureEvent(this.textRecorded));
        }

        public void Clear()
        {
            this.textRecorded = string.Empty;
        }

        /// <summary>
        /// Recognition begins as soon as the component starts, with no user action needed.
        /// </summary>
        void Start()
        {
            this.StartRecognizing();
            this.speechToTextView.StatusString = "Recording started...";
            // OnDestroyInternal unsubscribes and sends the stop event when the inherited destroy
            // callback is invoked.
            OnDestroyCallback += OnDestroyInternal;
        }

        void Update()
        {
            // Pressing the application menu button on this controller's own hand closes the
            // submenu by destroying its object.
            if (VRSystem.instance.Input.GetPressDown(ButtonId.APPLICATION_MENU, this.Hand))
            {
                GameObject.Destroy(this.gameObject);
            }
        }

        void OnDestroyInternal()
        {
            this.StopRecognizing();
            this.speechToTextView.StatusString = "Recording stopped...";
        }

        public void OnSaveAsNoteAndCloseClick()
        {
            // Capture runs before Destroy, so the text is sent while the component is still live.
            Capture();
            GameObject.Destroy(this.gameObject);
        }

        public void OnClearClick()
        {
            Clear();
        }

        public void OnToggleLanguageClick()
        {
            if (this.languageCode == LanguageCode.en_US)
            {
                this.languageCode = LanguageCode.zh_TW;
                this.speechToTextView.LanguageString = "Chinese";
            }
            else if (this.languageCode == LanguageCode.zh_TW)
            {
                this.languageCode = LanguageCode.en_US;
                this.speechToTextView.LanguageString = "English";
            }
            // Sent after both branches, so listeners get the code even when it did not change.
            EventBus.TriggerEvent(new LocalSpeechToTextSetLanguageEvent(this.languageCode));
        }
    }
}
