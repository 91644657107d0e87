/*
 * Runs voice dictation for a multilingual keyboard and feeds the recognized text into the input
 * area. A start click asks for a language code, then starts speech-to-text over the event bus,
 * passing its own recognize and status callbacks. Those callbacks push text into
 * VRMeetingMulKbInputSpaceView and record the handler's processing status, which Update reads each
 * frame to drive the voice indicator. Once text has arrived, Update also stops recording on its
 * own after 7 seconds of silence. Stopping clears the flags and publishes the local user's
 * not-recording state. When a non-streaming handler is registered, stopping also asks for one last
 * result through OnLastSpeechToTextRecognize. Annotation events turn the start button off and on
 * and supply the language code.
 */
using UnityEngine;
using VRMeeting.Menu.OffscreenMenu;
using VRPrototype.VoiceRecognition.SpeechToTextService;

namespace VRMeeting.Menu.MultiLangKeyboard
{
    public class VRMeetingMulKbInputSpaceController : MonoBehaviour
    {
        [SerializeField]
        private VRMeetingMulKbInputSpaceView menuView = null;

        /// <summary>
        /// Set by OnSpeechToTextProcessingNotify and by non-final results in
        /// OnSpeechToTextRecognize. StartRecording and StopRecording do not reset it. Update reacts
        /// only to VoiceDetected.
        /// </summary>
        private SpeechToTextHandlerProcessingStatus currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.LastMessageNotSupport;
        public SpeechToTextHandlerProcessingStatus CurrentSpeechToTextProcStatus
        {
            get { return currentSpeechToTextProcStatus; }
        }

        /// <summary>
        /// Set in OnDestroy. Each speech-to-text callback checks it, because the speech core can
        /// still call them after this component is gone.
        /// </summary>
        private bool isDestroyed = false;
        /// <summary>
        /// Gates all of Update. It is true only between StartRecording and StopRecording or
        /// ForceStopRecording.
        /// </summary>
        private bool isRecording = false;
        /// <summary>
        /// Becomes true only when some non-empty text is accepted. Before that, the silence timer
        /// does not run, so a session that never produces text is never auto-stopped.
        /// </summary>
        private bool isReceivedFirstText = false;
        private VRPrototype.VoiceRecognition.Definitions.LanguageCode language = VRPrototype.VoiceRecognition.Definitions.LanguageCode.enUS;

        /// <summary>
        /// Follows the annotation start and stop events. The start button's enabled state is
        /// switched in the same handlers.
        /// </summary>
        private bool isAnnotationRecording = false;

        /// <summary>
        /// Seconds of silence counted in Update. It is reset by the start click, by every frame
        /// whose status is VoiceDetected, and by every accepted piece of text.
        /// </summary>
        private float autoCancelRecordingTimer = 0.0f;

        /// <summary>
        /// These subscriptions must match the three unsubscribes in OnDisable. Otherwise handlers
        /// stay registered on a disabled object.
        /// </summary>
        void OnEnable()
		{
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnEnable][Enter]");

            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Annotation.AnnotationStartRecordingEvent>(OnAnnotationStartRecordingEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Annotation.AnnotationStopRecordingEvent>(OnAnnotationStopRecordingEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Annotation.AnnotationReturnsLangCodeEvent>(OnAnnotationReturnsLangCodeEvent);

            menuView.ResetButtonStatus();

            Debug.Log("[VRMeetingMulKbInputSpaceController][OnEnable][Leave]");
        }

        void OnDisable()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnDisable][Enter]");

            // Unsubscribes in the same order and with the same handlers as OnEnable.
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Annotation.AnnotationStartRecordingEvent>(OnAnnotationStartRecordingEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Annotation.AnnotationStopRecordingEvent>(OnAnnotationStopRecordingEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Annotation.AnnotationReturnsLangCodeEvent>(OnAnnotationReturnsLangCodeEvent);

            // Runs on every disable, even when nothing is recording, so a speech stop event and a
            // keyboard stop event are always published.
            ForceStopRecording();

            Debug.Log("[VRMeetingMulKbInputSpaceController][OnDisable][Leave]");
        }

        void OnDestroy()
        {
            // Clears isRecording so Update stops acting, and sets isDestroyed so late callbacks
            // return early.
            isRecording = false;
            isDestroyed = true;
        }

        void Update()
        {
            if (isRecording)
            {
                // The status keeps its value until the next notify or non-final result changes it.
                // As long as it stays VoiceDetected, every frame turns the indicator on and resets
                // the timer.
                if (currentSpeechToTextProcStatus == SpeechToTextHandlerProcessingStatus.VoiceDetected)
                {
                    menuView.SetDetectVoiceVisualVOT(true);
                    autoCancelRecordingTimer = 0.0f;
                }

                // Example: text arrives at t=0 and no VoiceDetected status follows. At t≥5 s the
                // indicator turns off. At t≥7 s recording stops.
                if (isReceivedFirstText)
                {
                    autoCancelRecordingTimer += Time.deltaTime;
                    // The 7-second check comes first, so once it is reached the 5-second branch is
                    // skipped.
                    if (autoCancelRecordingTimer >= 7.0f)
                    {
                        // 7秒沒偵測到聲波，就直接關閉 VOT 和 App 的錄音功能
                        Debug.Log("[VRMeetingMulKbInputSpaceController]: Voice not recognized over 7.0 seconds, close VOT on keyboard.");
                        // StopRecording ends the speech session. The view's OnStopVotBtnClick only
                        // resets the buttons and switches the keyboard, so both calls are needed
                        // here.
                        StopRecording();

                        menuView.OnStopVotBtnClick();
                    }
                    else if (autoCancelRecordingTimer >= 5.0f)
                    {
                        // 5秒沒偵測到聲波，就將畫面上的麥克風圖示變為平常狀態
                        menuView.SetDetectVoiceVisualVOT(false);
                    }
                }
            }
        }

        /// <summary>
        /// Set language to prepare to start recording.
        /// </summary>
        public void SetLangCode(VRPrototype.VoiceRecognition.Definitions.LanguageCode inLang)
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][SetLangCode][Enter] inLang : " + inLang.ToString());

            // The code is only stored here. It takes effect when StartRecording next builds the
            // start event.
            this.language = inLang;

            Debug.Log("[VRMeetingMulKbInputSpaceController][SetLangCode][Leave]");
        }

        public void OnStartVotBtnClick()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnStartVotBtnClick][Enter]");

            // The language request goes out before StartRecording. If
            // AnnotationReturnsLangCodeEvent arrives while this TriggerEvent runs, its code is the
            // one StartRecording passes on.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Annotation.PDSAnnotationOptionMenuRetrieveLangCodeEvent());
            StartRecording();

            // Restarts the silence count for the new session.
            autoCancelRecordingTimer = 0.0f;

            Debug.Log("[VRMeetingMulKbInputSpaceController][OnStartVotBtnClick][Leave]");
        }

        public void OnStopVotBtnClick()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnStopVotBtnClick][Enter]");

            StopRecording();

            Debug.Log("[VRMeetingMulKbInputSpaceController][OnStopVotBtnClick][Leave]");
        }

        // Use S2T system to start recording
        private void StartRecording()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][StartRecording][Enter]");

            // Marks the local user as recording and sends the updated local player info to the
            // network manager. Only then is the speech session started.
            isRecording = true;
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(true);
            var tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);
            // Passes both callbacks and the current language. Results and status changes come back
            // through OnSpeechToTextRecognize and OnSpeechToTextProcessingNotify.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.SpeechToText.LocalStartSpeechToTextEventEx(OnSpeechToTextRecognize, OnSpeechToTextProcessingNotify, language, null));

            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.MultiLangKeyboard.KeyboardStartRecordingEvent());

            Debug.Log("[VRMeetingMulKbInputSpaceController][StartRecording][Leave]");
        }

        // Use S2T system to stop recording
        private void StopRecording()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][StopRecording][Enter]");

            isRecording = false;
            // Clears the first-text flag so the next session's silence timer waits for new text.
            isReceivedFirstText = false;
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.MultiLangKeyboard.KeyboardStopRecordingEvent());
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(false);
            var tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);

            // Scans every registered recognition machine and stops at the first
            // NonStreamingSpeechToTextHandler.
            bool tempIsNonStreaming = false;
            foreach (var recogKeyValuePair in VRPrototype.VoiceRecognition.Utilities.SceneMonoSingleton<VRPrototype.VoiceRecognition.SpeechToTextService.SpeechToTextRecognitionManager>.Instance.RegisteredMachines)
            {
                if (recogKeyValuePair.Value.RecognitionHandler is VRPrototype.VoiceRecognition.SpeechToTextService.NonStreamingSpeechToTextHandler)
                {
                    tempIsNonStreaming = true;
                    break;
                }
            }

            Debug.Log("[VRMeetingMulKbInputSpaceController][StopRecording] tempIsNonStreaming : " + tempIsNonStreaming.ToString());
            // For a non-streaming handler, the stop event carries callbacks, and the final result
            // arrives through OnLastSpeechToTextRecognize. Otherwise a plain stop is sent and no
            // last result is requested.
            if (tempIsNonStreaming)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.SpeechToText.LocalStopSpeechToTextEvent(OnLastSpeechToTextRecognize, OnSpeechToTextProcessingNotify));
            }
            else
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.SpeechToText.LocalStopSpeechToTextEvent());
            }

            Debug.Log("[VRMeetingMulKbInputSpaceController][StopRecording][Leave]");
        }

        /// <summary>
        /// Resets the same state as StopRecording but always sends a plain stop with no callbacks,
        /// so no last result is delivered. Here the speech stop is published before the keyboard
        /// stop.
        /// </summary>
        public void ForceStopRecording()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][ForceStopRecording][Enter]");

            isRecording = false;
            isReceivedFirstText = false;
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.SpeechToText.LocalStopSpeechToTextEvent());
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.MultiLangKeyboard.KeyboardStopRecordingEvent());
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(false);
            var tempPlayerInfo = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(tempPlayerInfo);

            Debug.Log("[VRMeetingMulKbInputSpaceController][ForceStopRecording][Leave]");
        }

        #region S2T Callback function

        /// <summary>
        /// Final results are committed through AppendContentText. Non-final results replace only
        /// the uncommitted tail through ReplaceContentText.
        /// </summary>
        public void OnSpeechToTextRecognize(VRPrototype.VoiceRecognition.SpeechToTextService.SpeechToTextRecognizeResult inEvent)
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextRecognize][Enter]");

            // check VOT is still exist
            if (null == this || null == gameObject || isDestroyed)
            {
                Debug.LogError("[VRMeetingMulKbInputSpaceController][OnSpeechToTextRecognize][Leave] The GO or script is destroyed, but callback called by the S2T core.");
                return;
            }

            if (inEvent.alternatives != null && inEvent.alternatives.Length > 0)
            {
                Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextRecognize] final : " + inEvent.final.ToString() + ", result : " + inEvent.alternatives[0].text);
            }

            // A final result leaves currentSpeechToTextProcStatus unchanged.
            if (inEvent.final)
            {
                Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextRecognize] Has final result, update to UI");
                // A final result with empty text is ignored and does not reset the silence timer.
                if (inEvent.alternatives != null && inEvent.alternatives.Length > 0 && !string.IsNullOrEmpty(inEvent.alternatives[0].text) && null != menuView)
                {
                    menuView.AppendContentText(inEvent.alternatives[0].text);
                    autoCancelRecordingTimer = 0.0f;
                    isReceivedFirstText = true;
                }
            }
            else
            {
                Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextRecognize] No final result, check has text return or not");
                Debug.Log("[VRMeetingMulKbInputSpaceController] CurrentSpeechToTextProcStatus is RecognizingError");
                // A non-final result is marked RecognizingError first. That status stays when
                // there are no alternatives, and is refined below when there are.
                currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.RecognizingError;

                if (inEvent.alternatives != null && inEvent.alternatives.Length > 0)
                {
                    if (string.IsNullOrEmpty(inEvent.alternatives[0].text))
                    {
                        Debug.Log("[VRMeetingMulKbInputSpaceController] CurrentSpeechToTextProcStatus is RecognizingNoResult");
                        currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.RecognizingNoResult;
                    }
                    else
                    {
                        // Shows committed text plus this partial text. Any non-empty partial
                        // result restarts the silence count.
                        menuView.ReplaceContentText(inEvent.alternatives[0].text);
                        autoCancelRecordingTimer = 0.0f;
                        isReceivedFirstText = true;

                        Debug.Log("[VRMeetingMulKbInputSpaceController] CurrentSpeechToTextProcStatus is Recognizing");
                        currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.Recognizing;
                    }
                }
            }

            Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextRecognize][Leave]");
        }

        /// <summary>
        /// Stores the reported reason as-is. Update reads it on the next frame.
        /// </summary>
        public void OnSpeechToTextProcessingNotify(VRPrototype.VoiceRecognition.SpeechToTextService.SpeechToTextHandlerProcessingResponse inEvent)
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextProcessingNotify][Enter]");

            // check VOT is still exist
            if (null == this || null == gameObject || isDestroyed)
            {
                Debug.LogError("[VRMeetingMulKbInputSpaceController][OnSpeechToTextProcessingNotify][Leave] The GO or script is destroyed, but callback called by the S2T core.");
                return;
            }

            // Can be VoiceDetected, which keeps Update resetting the silence timer.
            currentSpeechToTextProcStatus = inEvent.reason;
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextProcessingNotify] notify : " + currentSpeechToTextProcStatus.ToString());

            Debug.Log("[VRMeetingMulKbInputSpaceController][OnSpeechToTextProcessingNotify][Leave]");
        }

        #endregion S2T Callback function

        #region S2T last result callback function

        /// <summary>
        /// Handles the single result requested by StopRecording for non-streaming handlers, after
        /// isRecording is already false.
        /// </summary>
        public void OnLastSpeechToTextRecognize(VRPrototype.VoiceRecognition.SpeechToTextService.SpeechToTextRecognizeResult inEvent)
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnLastSpeechToTextRecognize][Enter]");

            // check VOT is still exist
            if (null == this || null == gameObject || isDestroyed)
            {
                Debug.LogError("[VRMeetingMulKbInputSpaceController][OnLastSpeechToTextRecognize][Leave] The GO or script is destroyed, but callback called by the S2T core.");
                return;
            }

            if (inEvent.final)
            {
                if (inEvent.alternatives != null && inEvent.alternatives.Length > 0 && !string.IsNullOrEmpty(inEvent.alternatives[0].text))
                {
                    // GetContentText returns committed text plus the tentative tail.
                    // ReplaceContentText appends the argument to the committed text. So the check
                    // compares the full displayed length with the bare result length. Example:
                    // with 9 characters shown, an 11-character result replaces the tail and a
                    // 5-character one is dropped.
                    if (menuView.GetContentText().Length < inEvent.alternatives[0].text.Length)
                    {
                        Debug.Log("[VRMeetingMulKbInputSpaceController][OnLastSpeechToTextRecognize] Got last final result, replace the last text");
                        menuView.ReplaceContentText(inEvent.alternatives[0].text);
                        autoCancelRecordingTimer = 0.0f;
                        isReceivedFirstText = true;
                    }
                }
                else
                {
                    Debug.Log("[VRMeetingMulKbInputSpaceController][OnLastSpeechToTextRecognize] Got last final result, and it's empty, no need to update UI");
                }
            }
            else
            {
                Debug.Log("[VRMeetingMulKbInputSpaceController][OnLastSpeechToTextRecognize] Result is not final, do nothing");
            }

            Debug.Log("[VRMeetingMulKbInputSpaceController][OnLastSpeechToTextRecognize][Leave]");
        }

        #endregion S2T last result callback function

        #region Annotation callback function

        private void OnAnnotationStartRecordingEvent(VRMeeting.Events.Annotation.AnnotationStartRecordingEvent inEvent)
        {
            // Dictation is blocked while an annotation is recording, because the start button is
            // disabled.
            isAnnotationRecording = true;
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnAnnotationStartRecordingEvent] isAnnotationRecording : " + isAnnotationRecording.ToString());

            if (null != menuView)
            {
                menuView.SetStartVotBtnEnable(false);
            }
        }

        private void OnAnnotationStopRecordingEvent(VRMeeting.Events.Annotation.AnnotationStopRecordingEvent inEvent)
        {
            // Turns the start button back on when annotation recording ends. ResetButtonStatus in
            // OnEnable may also change it.
            isAnnotationRecording = false;
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnAnnotationStopRecordingEvent] isAnnotationRecording : " + isAnnotationRecording.ToString());

            if (null != menuView)
            {
                menuView.SetStartVotBtnEnable(true);
            }
        }

        private void OnAnnotationReturnsLangCodeEvent(VRMeeting.Events.Annotation.AnnotationReturnsLangCodeEvent inEvent)
        {
            Debug.Log("[VRMeetingMulKbInputSpaceController][OnAnnotationReturnsLangCodeEvent] language : " + inEvent.langCode.ToString());

            // Goes through SetLangCode, so the code is used the next time StartRecording runs.
            SetLangCode(inEvent.langCode);
        }

        #endregion Annotation callback function
    }
}
