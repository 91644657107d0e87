using UnityEngine;

using System.Linq;

using VRPrototype.VoiceRecognition.Definitions;
using VRPrototype.VoiceRecognition.Utilities;

using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    ///
    /// Implement speech to text based emotionRecognitionHandler definition, this handler registers a speech to text recognizer,
    /// and analyzes the recognized speech documents for emotion by predefined method.
    ///
    /// Note:
    ///     Inherent for speech to text based emotion handler to implement `custom emotion analysis service` for text-to-emotion
    ///
    /// </summary>
    public abstract class STTEmotionRecognitionHandler : EmotionRecognitionHandler
    {
        /// <summary>
        /// When true, partial results are ignored and only final texts are analyzed. When false,
        /// every partial text is analyzed too, so the same speech can produce several results.
        /// </summary>
        protected bool analyzeOnFinalResponse = true;

        // Internal recognition method of this handler
        private SpeechToTextRecognitionMethod _speechToTextRecognitionMethod;

        /// <summary>
        /// Read only when registering in OnHandlerAwake. It must be set before Awake runs, because
        /// later changes do not reach the registered recognizer. SpeechRecognitionMethod behaves
        /// the same way.
        /// </summary>
        private bool _useSpeechToTextInstance;

        // used to identify speech to text instance
        // a good practice is to identified by handler hash
        private string speechToTextServiceId;

        // speech to text recognizer instance
        private SpeechToTextRecognition speechToTextRecognizer;

        //
        // abstract method needs to implement
        //
        /// <summary>
        /// 
        /// Analyze the speechDocument to all related emotion semantics
        /// 
        /// </summary>
        /// <param name="speechDocument"> The documents get from Speech-To-Text services </param>
        protected abstract void AnalyzeSpeechDocument(string speechDocument, float confidence);


        /// <summary>
        ///
        /// Set up speech to emotion analysis engine, need to be implemented by following method, while not support, simply leave empty
        ///
        /// </summary>
        /// <param name="language">
        /// The speech language code      
        /// </param>
        /// <return>
        /// Return true if language is supported
        /// </return>
        protected abstract bool SetEmotionRecognitionLanguage(LanguageCode language);

        /// <summary>
        ///
        /// Return speech to emotion engine current language,
        ///
        /// </summary>
        /// 
        /// <return>
        /// Return the current language of the emotion engine
        /// </return>
        protected abstract LanguageCode GetEmotionRecognitionCurrentLanguage();

        /// <summary>
        ///
        /// Return speech to emotion engine supported language lists,
        ///
        /// </summary>
        /// 
        /// <return>
        /// Return the supported enum list for setup, default is enum all
        /// </return>
        protected abstract LanguageCode[] GetEmotionRecognitionSupportedLanguages();

        /// <summary>
        ///
        /// Return query speech to emotion engine whether supported certain language,
        ///
        /// </summary>
        /// 
        /// <param name="queryLanguage">
        /// The query language
        /// </param>
        /// 
        /// <return>
        /// Return true while supported query language
        /// </return>
        protected abstract bool IsEmotionRecognitionLanguageSupport(LanguageCode queryLanguage);

        //
        // constructor, getter, setter
        //

        /// **** must put in this way, otherwise SpeechRecognitionMethod won't serialize in manager****
        public SpeechToTextRecognitionMethod SpeechRecognitionMethod
        {
            set
            {
                _speechToTextRecognitionMethod = value;
            }

            get
            {
                return _speechToTextRecognitionMethod;
            }
        } // end SpeechRecognitionMethod property

        /// <summary>
        /// Takes effect only if set before Awake, since it is read once during registration.
        /// </summary>
        public bool UseSpeechToTextInstance
        {
            set
            {
                _useSpeechToTextInstance = value;
            }

            get
            {
                return _useSpeechToTextInstance;
            }
        } // end UseSpeechToTextInstance property

        /// <summary>
        ///
        /// Setup the audio resource that the speech to text recognizes (without one it records the microphone),
        /// with a sample step when one is given (> 0)
        ///
        /// </summary>
        public bool Setup(IAudioResource audioResource, int sampleStep = 0)
        {
            // Only a recognizer whose handler is a NonStreamingSpeechToTextHandler accepts an
            // audio resource. Any other handler, or no recognizer yet (before Awake), returns
            // false.
            var handler = speechToTextRecognizer != null ? speechToTextRecognizer.RecognitionHandler as NonStreamingSpeechToTextHandler : null;
            // A sampleStep of 0 or less uses the overload without a step.
            return handler != null && (sampleStep > 0 ? handler.Setup(audioResource, sampleStep) : handler.Setup(audioResource));
        }

        //
        // Unity lifecycle methods
        //
        private void Awake()
        {
            // this will ensure setup method has been invoked
            OnHandlerAwake();
        }

        private void OnDestroy()
        {
            OnHandlerDestroy();
        }


        //
        // Handler lifecycle methods (will be invoked by manager registration or unregistration)
        //

        // overridable method to awake speech to text recognition handler life cycle
        protected virtual void OnHandlerAwake()
        {
            // The instance ID differs for each live object, so every handler registers under its
            // own key. OnHandlerDestroy unregisters with the same key.
            speechToTextServiceId = GetInstanceID().ToString();
            // The recognizer comes back through the out parameter and can be null. Every method
            // below checks for that before using it.
            SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.RegisterMachine(speechToTextServiceId, SpeechRecognitionMethod, out speechToTextRecognizer, UseSpeechToTextInstance);

            // Callbacks are added only after registration, because they need the recognizer it
            // returns.
            RegisterCallback();
            RegisterSpeechToTextStopCallback();
        }

        // overridable method to destory speech to text recognition handler life cycle
        protected virtual void OnHandlerDestroy()
        {
            // Callbacks are removed before unregistering, while the recognizer is still held. This
            // reverses the order used in OnHandlerAwake.
            UnregisterSpeechToTextStopCallback();
            UnregisterCallback();

            SceneMonoSingleton<SpeechToTextRecognitionManager>.Instance.UnregisterMachine(speechToTextServiceId);
        }

        /// <summary>
        ///
        /// Emotion recognition handler should provide methods to check whether recognition is running
        /// </summary>
        /// 
        /// <return>
        /// Return the the emotion recognition handler instance status
        /// </return>
        public override bool IsRunning()
        {
            // speechToText null check
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::IsRunning] recognizer is null, return false");
                return false;
            }

            // task flag need to be true
            if (!speechToTextRecognizer.IsHandlerRunning())
                return false;

            // recognition needs to be enable
            return speechToTextRecognizer.IsEnable();
        } // end IsRunning method

        /// <summary>
        /// Emotion recognition handler should provide methods to enable recognition
        /// </summary>
        /// <param name="callback">
        /// The recognition callback for the handler to wrap result statistic info from recognition service      
        /// </param>
        /// 
        /// <return>
        /// This method is supposed to be asynchronous, if starting fail, return false.
        /// The handler should invoke callback after the results are returned.
        /// </return>
        public override bool StartRecognizing(System.Action<EmotionRecognizeResult> callback)
        {
            if (callback == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::StartRecognizing] input callback is null, abort...");
                return false;
            }

            // Remove, then add, so a callback is held only once even if StartRecognizing repeats.
            onEmotionRecognizeCallback -= callback;
            onEmotionRecognizeCallback += callback;

            // A recognizer that is already running is not restarted. The new callback simply joins
            // its results.
            if (speechToTextRecognizer != null && IsRunning())
            {
                Debug.Log("[STTEmotionRecognitionHandler::StartRecognizing] recognizer is already running, skip...");

                return true;
            }

            // With no recognizer nothing starts, yet true is returned and the callback stays
            // subscribed.
            if (speechToTextRecognizer != null)
                speechToTextRecognizer.StartRecognizing();

            return true;
        } // end StartRecognizing method


        /// <summary>
        /// Emotion recognition handler should provide methods to disable recognition
        /// </summary>
        /// <param name="callback">
        /// The recognition callback for the handler to wrap result statistic info from recognition service      
        /// </param>
        /// 
        /// <return>
        /// This method is supposed to be asynchronous, if stopping fail, return false.
        /// The handler should invoke callback after the results are returned.
        /// </return>
        public override bool StopRecognizing(System.Action<EmotionRecognizeResult> callback)
        {
            // The recognizer is checked before the callback. When it is null, false is returned
            // and the callback stays subscribed.
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::StopRecognizing] recognizer is null, abort...");
                return false;
            }

            if (callback == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::StopRecognizing] input callback is null, abort...");
                return false;
            }

            onEmotionRecognizeCallback -= callback;

            // The callback has already been removed at this point, even when the recognizer is
            // stopped.
            if (!IsRunning())
            {
                Debug.Log("[STTEmotionRecognitionHandler::StopRecognizing] recognizer is already stopped, skip...");
                return true;
            }

            // need to check whether emotion recognizer still has subscriber, since
            // this method allows non-instance subscriber
            if (onEmotionRecognizeCallback == null)
            {
                speechToTextRecognizer.StopRecognizing();
                // A stop requested here is reported directly with reason Stop. Stops that start on
                // the speech to text side arrive through OnSpeechToTextStopped instead.
                OnHandlerStopped(EmotionRecognizeHandlerStopReason.Stop, "recognizer stopped normally");
            }

            return true;
        } // end StopRecognizing method


        /// <summary>
        ///
        /// Setup the emotion recognition handler by certain emotion recognition language
        /// 
        /// </summary>
        /// <param name="language">
        /// The emotion recognition languageCode     
        /// </param>
        /// <return>
        /// Return true while language is supported
        /// </return>
        public override bool SetLanguage(LanguageCode language)
        {
            // speech to text recognizer && language validation
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::SetLanguage] recognizer null, return false");
                return false;
            }

            // check both speechToText engine and emotion engine supported the language
            if (!speechToTextRecognizer.IsLanguageSupport(language) || !IsEmotionRecognitionLanguageSupport(language))
            {
                Debug.Log("[STTEmotionRecognitionHandler::SetLanguage] language not supported, return false");
                return false;
            }

            // Set speech to text languageCode
            if (!speechToTextRecognizer.SetLanguage(language))
            {
                Debug.Log("[STTEmotionRecognitionHandler::SetLanguage] set speechToText language fail, return false");
                return false;
            }

            // Set speech emotion language code
            return SetEmotionRecognitionLanguage(language);
        }  // end setLanguage method


        /// <summary>
        ///
        /// Return emotion recognition handler current language,
        /// because speech to text might not as same as current emotion language
        /// emotion recognition locate after speech to text, we take speech to text current language as instance language of "stt" emotion recognition handler
        /// </summary>
        /// 
        /// <return>
        /// Return the LanguageCode of current handler, return unknown if null
        /// </return>
        public override LanguageCode GetCurrentLanguage()
        {
            // we take speechToTextRecognition
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::GetCurrentLanguage] recognizer is null, return unknown");
                return LanguageCode.Unknown;
            }

            // only if current speech to text language and emotion recognition language are same, 
            // they consider as one handler current language
            if (speechToTextRecognizer.GetCurrentLanguage() == GetEmotionRecognitionCurrentLanguage())
                return GetEmotionRecognitionCurrentLanguage();
            else
                return LanguageCode.Unknown;
        } // end getCurrentLanguage method

        /// <summary>
        ///
        /// Return emotion recognition handler language supported array,
        /// 
        /// </summary>
        /// 
        /// <return>
        /// Return speech to text supported LanuageCode array and filter by emotion LanguageCode array
        /// </return>
        public override LanguageCode[] GetSupportedLanguages()
        {
            if (speechToTextRecognizer == null)
            {
                // Returns null rather than an empty array, so callers must check for null.
                Debug.Log("[STTEmotionRecognitionHandler::GetSupprtedLanguages] recognizer is null, return null");
                return null;
            }

            // Keeps only languages both engines support, in the speech to text list's order and
            // without duplicates. A language missing from the emotion side is dropped.
            return speechToTextRecognizer.GetSupportedLanguages().Intersect(GetEmotionRecognitionSupportedLanguages()).ToArray();
        } // end GetSupportedLanguages method

        /// <summary>
        ///
        /// Query whether emotion recognition handler supports a language,
        /// 
        /// </summary>
        /// 
        /// <param name="queryLanguge">
        /// The query language     
        /// </param>
        /// <return>
        /// Return true while both speech to text engine and emotion recognition engine support the query language
        /// </return>
        public override bool IsLanguageSupport(LanguageCode queryLanguge)
        {
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::IsLanguageSupport] recognizer is null, return false");
                return false;
            }

            // check both speechToText engine and emotion engine support
            return speechToTextRecognizer.IsLanguageSupport(queryLanguge) && IsEmotionRecognitionLanguageSupport(queryLanguge);
        } // end IsLanguageSupport method


        /// 
        /// private helper method
        /// 
        private void RegisterCallback()
        {
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::RegisterCallback] recognizer is null, abort");
                return;
            }

            // register emotion keyword analysis callback inside speech to text callback  
            speechToTextRecognizer.RegisterCallback(
            new System.Action<SpeechToTextRecognizeResult>(OnSpeechToTextRecognize)
            );
        }

        private void UnregisterCallback()
        {
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::UnregisterCallback] recognizer is null, abort");
                return;
            }

            // A new delegate for the same method on the same instance compares equal to the one
            // registered earlier. Removal by equality therefore finds it. The stop callback below
            // relies on the same rule.
            speechToTextRecognizer.UnRegisterCallback(
                new System.Action<SpeechToTextRecognizeResult>(OnSpeechToTextRecognize)
                );
        }

        private void RegisterSpeechToTextStopCallback()
        {
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::RegisterSpeechToTextStopCallback] recognizer is null, abort");
                return;
            }


            // register handler stop invoke callback when speechToText aborts streaming based emotion recognition
            speechToTextRecognizer.RegisterHandlerStoppedCallback(
                new System.Action<SpeechToTextHandlerStopResponse>(OnSpeechToTextStopped)
                );
        } // end RegisterSpeechToTextStopCallback method

        private void UnregisterSpeechToTextStopCallback()
        {
            if (speechToTextRecognizer == null)
            {
                Debug.Log("[STTEmotionRecognitionHandler::UnregisterSpeechToTextStopCallback] recognizer is null, abort");
                return;
            }

            speechToTextRecognizer.UnregisterHandlerStoppedCallback(
                new System.Action<SpeechToTextHandlerStopResponse>(OnSpeechToTextStopped)
                );
        } // end UnregisterSpeechToTextStopCallback method

        /// <summary>
        /// Stop and Timeout keep their meaning, and any other reason becomes Error. The message
        /// passes through unchanged.
        /// </summary>
        private void OnSpeechToTextStopped(SpeechToTextHandlerStopResponse response)
        {
            EmotionRecognizeHandlerStopReason stopReasonTranslated = EmotionRecognizeHandlerStopReason.Stop;
            if (response.reason == SpeechToTextHandlerStopReason.Stop)
            {
                stopReasonTranslated = EmotionRecognizeHandlerStopReason.Stop;
            }
            else if (response.reason == SpeechToTextHandlerStopReason.Timeout)
            {
                stopReasonTranslated = EmotionRecognizeHandlerStopReason.Timeout;
            }
            else
            {
                stopReasonTranslated = EmotionRecognizeHandlerStopReason.Error;
            }

            OnHandlerStopped(stopReasonTranslated, response.message);
        } // end OnSpeechToTextStopped method

        // triggered while speechtotext result is triggered 
        private void OnSpeechToTextRecognize(SpeechToTextRecognizeResult speechToTextResult)
        {
            // With no subscriber nothing is analyzed, so no request reaches the analysis service.
            if (onEmotionRecognizeCallback == null)
            {
                Debug.LogErrorFormat("[STTEmotionRecognitionHandler::OnKeywordRecognize] keyword callback is null, abort...");
                return;
            }

            if (analyzeOnFinalResponse && !speechToTextResult.final)
            {
                // Only invoke callback while final text is given
                return;
            }

            // Every alternative is analyzed, not just the first. One utterance can therefore yield
            // one result per alternative.
            for (int i = 0; i < speechToTextResult.alternatives.Length; ++i)
            {
                Debug.LogFormat("[STTEmotionRecognitionHandler::OnKeywordRecognize] AnalyzeSpeechDocument text: {0}, confidence: {1}"
                    , speechToTextResult.alternatives[i].text, speechToTextResult.alternatives[i].confidence);
                AnalyzeSpeechDocument(speechToTextResult.alternatives[i].text, speechToTextResult.alternatives[i].confidence);
            }
        } // end OnSpeechToTextRecognize method
    } // end STTEmotionRecognitionHandler class
} // end VRPrototype.VoiceRecognition.EmotionRecognitionService namespace
