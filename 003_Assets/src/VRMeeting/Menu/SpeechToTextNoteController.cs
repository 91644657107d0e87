/*
 * Drives a speech-to-text note panel in a VR meeting. It turns recognition results into note text,
 * persists that text through web requests and lets the user drag the panel, share it as a public
 * note, or clear it. Start picks a recognition language from saved settings and location. Open
 * loads the stored note, and each final result is appended to latestWholeResultStr, shown and
 * uploaded encrypted. Recording state, the last processing status and the drag flags are shared
 * between button handlers, recognizer callbacks and event-bus listeners. Those flags decide which
 * actions are refused while another one is in progress.
 */
using UnityEngine;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRPrototype.VoiceRecognition.Definitions;
using VRMeeting.Session;

using VRMeeting.Events.UI;
using VRMeeting.Events.Note;
using VRMeeting.Events.SpeechToText;
using CommonComponent;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Data;
using VRMeeting.Security;
using VRMeeting.Events.TableEvents;
using VRMeeting.Dialog;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Controller half of a note menu. Most actions go through noteView, so nearly every method
    /// expects SetMenuView to have stored a SpeechToTextNoteView first.
    /// </summary>
    public class SpeechToTextNoteController : NoteController
    {
        /// <summary>
        /// Set only in SetMenuView. It stays null if the supplied view is not a
        /// SpeechToTextNoteView.
        /// </summary>
        private SpeechToTextNoteView noteView = null;

        /// <summary>
        /// Compared with the local profile Id to decide whether this note belongs to the local
        /// user. That choice affects the public styling and whether opening raises
        /// SubMenuOpenEvent.
        /// </summary>
        private string ownerId = string.Empty;

        public string Uid { get; set; }

        public string OwnerId
        {
            get
            {
                return this.ownerId;
            }
            set
            {
                this.ownerId = value;
            }
        }

        /// <summary>
        /// Copy of the note text after the last final result. SetMenuView writes it back into a new
        /// view, so the text survives a view swap.
        /// </summary>
        private string recognizedText = string.Empty;
        /// <summary>
        /// Last status reported by the recognizer. The stop logic reads it to tell whether
        /// recognition is still in flight. Until the first notification it holds
        /// LastMessageNotSupport, which the stop logic treats as idle.
        /// </summary>
        private SpeechToTextHandlerProcessingStatus currentSpeechToTextProcStatus = SpeechToTextHandlerProcessingStatus.LastMessageNotSupport;

        /// <summary>
        /// Starts true, so a freshly created note counts as selected until UnSelect runs.
        /// </summary>
        private bool isSelect = true;

        /// <summary>
        /// isDragging tracks this note's own drag. isAnnotationRecording mirrors annotation
        /// recording events and blocks starting speech recording while it is true.
        /// </summary>
        private bool isDragging = false;
        private bool isAnnotationRecording = false;

        private bool isOpened = false;

        private bool isPublic = false;

        private bool isRecording = false;

        /// <summary>
        /// Parent saved when a drag starts and restored when it ends, because the note is detached
        /// to world space while it is held.
        /// </summary>
        private Transform parentTransform = null;

        /// <summary>
        /// When true, Update pins the note at offsetWithCameraRig from the camera rig root, so the
        /// note travels with the rig.
        /// </summary>
        public bool canFollowGenie = false;

        /// <summary>
        /// Text that later final results are appended to. It is seeded from the server in
        /// OnGetPersonalNoteDataRequestComplete and reset to empty by Clear.
        /// </summary>
        private string latestWholeResultStr = "";

        /// <summary>
        /// World-space offset from the camera rig root. It is recomputed after a drag or a forced
        /// public placement and rotated on rotation teleports.
        /// </summary>
        public Vector3 offsetWithCameraRig = Vector3.zero;

        /// <summary>
        /// Language passed to the recognizer at the next recording start. Changing it does not
        /// affect a recording already running.
        /// </summary>
        private LanguageCode languageCode = LanguageCode.en_US;

        /// <summary>
        /// Kept so that a second create-new completion can stop the pending message coroutine
        /// before starting a fresh one.
        /// </summary>
        private Coroutine delayShowCreatNoteMessageCoroutine = null;

        public bool IsDragging
        {
            get
            {
                return this.isDragging;
            }
        }

        /// <summary>
        /// Wires the view's drag callbacks and subscribes to drag, annotation and teleport events.
        /// OnDestroy removes exactly the same set, so any listener added here needs a matching
        /// removal there.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            noteView.RegStartDraggingCb(OnStartDragging);
            noteView.RegEndDraggingCb(OnEndDragging);

            EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDrag);
            EventBus.StartListeningEvent<AnnotationStartRecordingEvent>(OnAnnotationStartRecordingEvent);
            EventBus.StartListeningEvent<AnnotationStopRecordingEvent>(OnAnnotationStopRecordingEvent);
            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleport);
            EventBus.StartListeningEvent<RequestTeleportEnterSeatEvent>(OnTeleportEnterSeat);
            EventBus.StartListeningEvent<RequestTeleportExitSeatEvent>(OnTeleportExitSeat);

            Debug.Log("[SpeechToTextNoteController][Awake] GO ID : " + this.gameObject.GetInstanceID().ToString());
        }

        /// <summary>
        /// Settings are loaded first, then location may override them. For example,
        /// preferedLanguage "de-DE" with country code "cn" ends as zh_CN. An empty country code
        /// falls back to the profile's location check, and any other country keeps the settings
        /// value.
        /// </summary>
        private void Start()
        {
            LoadLanguageCodeFromSettings();
            if("cn" == VRMeetingDataManager.instance.IPData.CountryCode.ToLower())
            {
                Debug.Log("[SpeechToTextNoteController][Start] User is from china, default use CN");
                languageCode = LanguageCode.zh_CN;
            }
            else if(string.IsNullOrEmpty(VRMeetingDataManager.instance.IPData.CountryCode))
            {
                if(true == VRMeetingDataManager.instance.UsersData.Me.Profile.IsLocationChina())
                {
                    Debug.Log("[SpeechToTextNoteController][Start] User is from china, default use CN");
                    languageCode = LanguageCode.zh_CN;
                }
            }
            else
            {
                Debug.Log("[SpeechToTextNoteController][Start] languageCode : " + languageCode.ToString());
            }

            noteView.SelectLanguage(languageCode);
        }

        /// <summary>
        /// Unregisters everything Awake registered, so the event bus holds no handler of a
        /// destroyed object.
        /// </summary>
        protected override void OnDestroy()
        {
            Debug.Log("[SpeechToTextNoteController][OnDestroy][Enter]");

            base.OnDestroy();

            noteView.UnRegStartDraggingCb(OnStartDragging);
            noteView.UnRegEndDraggingCb(OnEndDragging);

            EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDrag);
            EventBus.StopListeningEvent<AnnotationStartRecordingEvent>(OnAnnotationStartRecordingEvent);
            EventBus.StopListeningEvent<AnnotationStopRecordingEvent>(OnAnnotationStopRecordingEvent);
            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleport);
            EventBus.StopListeningEvent<RequestTeleportEnterSeatEvent>(OnTeleportEnterSeat);
            EventBus.StopListeningEvent<RequestTeleportExitSeatEvent>(OnTeleportExitSeat);

            Debug.Log("[SpeechToTextNoteController][OnDestroy][Leave] UID : " + this.Uid);
        }

        /// <summary>
        /// Intentionally has no model to create.
        /// </summary>
        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Called with the menu's view. It rejects null or a view of the wrong type, keeping
        /// noteView unset in that case.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            if (null == view)
            {
                Debug.LogError("[SpeechToTextNoteController][SetMenuView] view is null");
                return;
            }

            this.noteView = view as SpeechToTextNoteView;
            if (null == this.noteView)
            {
                Debug.LogError("[SpeechToTextNoteController][SetMenuView] noteView is null");
                return;
            }

            // Restores text recognized before this view was assigned.
            if (!string.IsNullOrEmpty(this.recognizedText))
            {
                this.noteView.InnerString = this.recognizedText;
            }

            // Both confirm dialogs are built per view and handed to it, so each new view gets its
            // own pair.
            InitNoteCreateNewConfirmDialog();
            InitNoteClearConfirmDialog();
        }

        /*
         * Actions
         */
        public void StartRecognizing()
        {
            Debug.Log("[SpeechToTextNoteController][StartRecognizing][Enter]");
            // Only marks the local user as recording in shared user data. The recognizer itself is
            // started by the event fired in OnStartRecordingBtnClick.
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(true);
            Debug.Log("[SpeechToTextNoteController][StartRecognizing][Leave]");
        }

        /// <summary>
        /// Asks the recognizer to stop through LocalStopSpeechToTextEvent and clears the shared
        /// recording flag.
        /// </summary>
        public void StopRecognizing()
        {
            Debug.Log("[SpeechToTextNoteController][StopRecognizing][Enter]");
            EventBus.TriggerEvent(new LocalStopSpeechToTextEvent());
            VRMeetingDataManager.instance.UsersData.SetMyIsRecording(false);

            Debug.Log("[SpeechToTextNoteController][StopRecognizing][Leave]");
        }

        /// <summary>
        /// These setters change the selection flag and the look only. They raise no events and do
        /// not touch isPublic.
        /// </summary>
        public void SetAsPrivateSelected()
        {
            this.isSelect = true;
            this.noteView.SetAsPrivateSelected();
        }

        public void SetAsPublicSelected()
        {
            this.isSelect = true;
            this.noteView.SetAsPublicSelected();
        }

        public void SetAsPublicUnSelected()
        {
            this.isSelect = false;
            this.noteView.SetAsPublicUnSelected();
        }

        public void SetAsOthersPublic()
        {
            this.noteView.SetAsOthersPublic();
        }

        /// <summary>
        /// Stops an active recording first, since only a selected note should record. It then picks
        /// the unselected look: public notes use owner styling or others' styling, and private
        /// notes use the private look.
        /// </summary>
        public void UnSelect()
        {
            this.isSelect = false;

            if (this.isRecording)
            {
                this.StopRecordingBtnClick();
            }

            this.noteView.ClearStatusText();

            if (this.isPublic)
            {
                if (this.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    this.noteView.SetAsPublicUnSelected();
                }
                else
                {
                    this.noteView.SetAsOthersPublic();
                }
            }
            else
            {
                this.noteView.SetAsPrivateUnSelected();
            }
        }

        /// <summary>
        /// Returns an empty string when no view has been set.
        /// </summary>
        public string GetDisplayString()
        {
            if (null != this.noteView)
            {
                return this.noteView.InnerString;
            }

            return string.Empty;
        }

        public void SetDisplayString(string inStr)
        {
            if (null != this.noteView)
            {
                this.noteView.InnerString = inStr;
            }
        }

        /// <summary>
        /// Resets both the append base and the shown text. The server copy is untouched here, and
        /// callers clear it separately.
        /// </summary>
        public void Clear()
        {
            latestWholeResultStr = "";
            if (null != this.noteView)
            {
                this.noteView.InnerString = "";
            }
        }

        /// <summary>
        /// Recognizer callback. Interim results are only shown. A final result is merged into the
        /// note, saved locally, and its new part is sent to the server.
        /// </summary>
        private void OnSpeechToTextRecognize(SpeechToTextRecognizeResult textRecognizeEvent)
        {
            // Interim text is shown after the committed text with no separator, and it is replaced
            // by the next interim or final result.
            if (!textRecognizeEvent.final)
            {
                this.noteView.InnerString = latestWholeResultStr + textRecognizeEvent.alternatives[0].text;

                // An empty interim result hides the recording line.
                if (string.IsNullOrEmpty(textRecognizeEvent.alternatives[0].text))
                {
                    Debug.Log("[SpeechToTextNoteController][OnSpeechToTextRecognize] Result string is null or empty");
                    this.noteView.HideRecordinRedline();
                }
                return;
            }

            // Only the first alternative is used, so the callback expects at least one
            // alternative.
            string recognizeResult = textRecognizeEvent.alternatives[0].text;

            bool needsLinear = false;

            if ((null != this.noteView))
            {
                string currentWholeSTR = noteView.InnerString;
                string newString = recognizeResult;

                // In an empty note the first final result becomes the whole text with no leading
                // line break, and it is uploaded without one.
                if (string.IsNullOrEmpty(currentWholeSTR))
                {
                    needsLinear = false;

                    this.noteView.InnerString = newString;
                }
                else
                {
                    // Once the shown text has reached TextNumMax, the result is dropped. Nothing
                    // is appended and nothing is uploaded.
                    if (currentWholeSTR.Length >= noteView.TextNumMax)
                    {
                        newString = "";
                    }

                    if (string.IsNullOrEmpty(newString))
                    {
                        needsLinear = false;
                    }
                    else
                    {
                        needsLinear = true;
                    }

                    if (needsLinear)
                    {
                        // The new segment costs its length plus 2 for the CRLF. With TextNumMax
                        // 100, shown length 90 and a 20-character result: 90 + 22 > 100, so
                        // cutCount is 10 and only the first 8 characters are kept. The length
                        // check measures the shown text, which may still include the last interim
                        // result.
                        int r = newString.Length + 2;
                        if (noteView.InnerString.Length + r > noteView.TextNumMax)
                        {
                            //It's really long, cut it.
                            int cutCount = noteView.TextNumMax - noteView.InnerString.Length;
                            // A floor of 3 keeps at least one character, so Substring never gets a
                            // negative length.
                            if (cutCount < 3)
                            {
                                cutCount = 3;
                            }
                            newString = newString.Substring(0, cutCount - 2);

                            Debug.Log("[SpeechToTextController][OnSpeechToTextRecognize] Cutted result : " + newString);
                        }

                        // Rebuilds from latestWholeResultStr rather than the shown text, which
                        // drops the interim text shown so far.
                        this.noteView.InnerString = latestWholeResultStr + "\r\n" + newString;
                    }
                }

                // Commits the merged text so the next result appends after it.
                this.recognizedText = this.noteView.InnerString;
                this.latestWholeResultStr = this.noteView.InnerString;

                string inToken = string.Empty;
                // Each link of the profile chain is checked. If any is missing, the upload goes to
                // an empty UnderFolder and an error is logged.
                if ( (null != VRMeetingDataManager.instance) && (null != VRMeetingDataManager.instance.UsersData) && (null != VRMeetingDataManager.instance.UsersData.Me) && (null != VRMeetingDataManager.instance.UsersData.Me.Profile))
                {
                    inToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
                }
                else
                {
                    Debug.LogError("[OnSpeechToTextRecognize] Unable to get user's id");
                }

                // The upload carries only the newly appended segment, including its CRLF when one
                // was added, not the whole note.
                if (!string.IsNullOrEmpty(newString))
                {
                    VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
                    AppendPersonalNoteContentModel actionModel = new AppendPersonalNoteContentModel();

                    actionModel.Token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    actionModel.UnderFolder = inToken;
                    if (needsLinear)
                    {
                        actionModel.Content = "\r\n" + newString;
                    }
                    else
                    {
                        actionModel.Content = newString;
                    }

                    // The segment is encrypted with the current file room's key and iv before
                    // sending, and the folder is the constant "SpeechToText".
                    actionModel.Content = SecurityUtils.EncryptString(actionModel.Content, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);
                    actionModel.Folder = "SpeechToText";

                    webHelper.AppendPersonalNoteContentRequest(actionModel, AppendPersonalNoteContentRequestComplete, AppendPersonalNoteContentRequestError);
                }
            }
        }

        /*
         * Web requests
         */
        private void AppendPersonalNoteContentRequestComplete(string inStr)
        {
        }

        /// <summary>
        /// Failures are only logged, so the local text and the server copy can drift apart.
        /// </summary>
        private void AppendPersonalNoteContentRequestError(string inStr)
        {
            Debug.LogError("[SpeechToTextController::AppendPersonalNoteContentRequestError] Error : " + inStr);
        }

        private void ClearPersonalNoteContentsRequestComplete(string inStr)
        {
        }

        private void ClearPersonalNoteContentsRequestError(string inStr)
        {
            Debug.LogError("[SpeechToTextController::ClearPersonalNoteContentsRequestError] Error : " + inStr);
        }

        /// <summary>
        /// Stores the status for the stop logic and shows a status message. The processing lines
        /// are changed only when IsRecording is false, so while recording the red line stays on.
        /// </summary>
        private void OnSpeechToTextProcessingNotify(SpeechToTextHandlerProcessingResponse notifyEvent)
        {
            this.currentSpeechToTextProcStatus = notifyEvent.reason;
            switch (this.currentSpeechToTextProcStatus)
            {
                case SpeechToTextHandlerProcessingStatus.VoiceDetected:

                        this.noteView.StatusText = "Voice detected...";
                        // VoiceDetected and Recognizing show the blue processing line. The final,
                        // no-result, silence and partial statuses hide the recording line.
                        if (!this.IsRecording)
                        {
                            this.noteView.ShowProcessingBlueLine();
                        }

                    break;
                case SpeechToTextHandlerProcessingStatus.Recognizing:

                        this.noteView.StatusText = "Processing speech, please wait...";
                        if (!this.IsRecording)
                        {
                            this.noteView.ShowProcessingBlueLine();
                        }

                    break;
                case SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess:

                        this.noteView.StatusText = "We got a result !!!";
                        if (!this.IsRecording)
                        {
                            this.noteView.HideRecordinRedline();
                        }

                    break;
                case SpeechToTextHandlerProcessingStatus.RecognizingNoResult:

                        this.noteView.StatusText = "Sorry, I dont' understand...";
                        if (!this.IsRecording)
                        {
                            this.noteView.HideRecordinRedline();
                        }

                    break;
                case SpeechToTextHandlerProcessingStatus.Silence:

                        this.noteView.StatusText = "Voice went silence";
                        if (!this.IsRecording)
                        {
                            this.noteView.HideRecordinRedline();
                        }

                    break;
                case SpeechToTextHandlerProcessingStatus.RecognizingPartial:

                        this.noteView.StatusText = "Recognizing part of your speech...";
                        if (!this.IsRecording)
                        {
                            this.noteView.HideRecordinRedline();
                        }

                    break;
            }
        }

        /*
         * Events callbacks
         */
        public bool IsSelect
        {
            get
            {
                return this.isSelect;
            }
        }

        /// <summary>
        /// Takes effect only when the note is unselected. It restores the selected look for the
        /// current visibility and then broadcasts that this note was selected.
        /// </summary>
        public void OnSelectFrameClick()
        {
            if (!this.isSelect)
            {
                this.isSelect = true;
                if (this.isPublic)
                {
                    this.noteView.SetAsPublicSelected();
                }
                else
                {
                    this.noteView.SetAsPrivateSelected();
                }

                EventBus.TriggerEvent(new SpecificNoteBeSelectedEvent(this.gameObject));
            }
        }

        /// <summary>
        /// Refused while the language or create-new panel is open. Otherwise the close is requested
        /// through CloseNoteMenuEvent instead of calling Close here.
        /// </summary>
        public void OnCloseBtnClick()
        {
            Debug.Log("[SpeechToTextNoteController][OnCloseBtnClick][Enter]");
            if ((this.noteView.IsLanguageSelectionUiShow()) || (this.noteView.IsCreateNewConfirmUiShow()))
            {
                Debug.Log("[SpeechToTextNoteController][OnCloseBtnClick] Language selection UI or confirm UI is showing, early return");
                return;
            }

            EventBus.TriggerEvent(new CloseNoteMenuEvent(this.gameObject));

            Debug.Log("[SpeechToTextNoteController][OnCloseBtnClick][Leave]");
        }

        /// <summary>
        /// Refused while the language or create-new panel is open or while recording. Otherwise
        /// each click toggles the clear confirmation.
        /// </summary>
        public void OnClearBtnClick()
        {
            if ((this.noteView.IsLanguageSelectionUiShow()) || (this.noteView.IsCreateNewConfirmUiShow()))
            {
                Debug.Log("[SpeechToTextNoteController][OnClearBtnClick] Language selection UI or confirm UI is showing, early return");
                return;
            }

            if (this.isRecording)
            {
                Debug.Log("[SpeechToTextController][OnClearBtnClick] Recording now, do nothing");
                return;
            }

            Debug.Log("[SpeechToTextNoteController][OnClearBtnClick][Enter]");
            if (this.noteView.IsClearConfirmUiShow())
            {
                this.noteView.ShowClearConfirmUi(false);
            }
            else
            {
                this.noteView.ShowClearConfirmUi(true);
            }
            Debug.Log("[SpeechToTextNoteController][OnClearBtnClick][Leave]");
        }

        /// <summary>
        /// Runs only after the clear dialog is confirmed. The server clear is started and the view
        /// is emptied at once, without waiting for the reply.
        /// </summary>
        private void ClearNote()
        {
            Debug.Log("[SpeechToTextNoteController][ClearNote][Enter]");

            //We use user's TellemexId as FolderPath to test function
            string inFolderPath = string.Empty;
            if ((null != VRMeetingDataManager.instance) && (null != VRMeetingDataManager.instance.UsersData) && (null != VRMeetingDataManager.instance.UsersData.Me) && (null != VRMeetingDataManager.instance.UsersData.Me.Profile))
            {
                inFolderPath = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            }

            // The folder is the profile's TellemexId, or empty when the profile chain is
            // incomplete.
            VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
            ClearPersonalNoteContentModel actionModel = new ClearPersonalNoteContentModel();
            actionModel.Token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            actionModel.UnderFolder = inFolderPath;
            webHelper.ClearPersonlNoteContentsRequest(actionModel, ClearPersonalNoteContentsRequestComplete, ClearPersonalNoteContentsRequestError);

            //Also clear view
            this.Clear();

            Debug.Log("[SpeechToTextNoteController][ClearNote][Leave]");
        }

        /// <summary>
        /// Needs some note text, no open language panel and no recording. It then toggles the
        /// create-new confirmation, and the real work happens in ClearAndCreateNewNote once the
        /// dialog is confirmed.
        /// </summary>
        public void OnClearAndOpenANewBtnClick()
        {
            if(string.IsNullOrEmpty(this.noteView.InnerString))
            {
                Debug.Log("[SpeechToTextNoteController][OnClearAndOpenANewBtnClick] No contents, unable to create a new note");
                return;
            }

            if(this.noteView.IsLanguageSelectionUiShow())
            {
                Debug.Log("[SpeechToTextNoteController][OnClearAndOpenANewBtnClick] Language selection UI is showing, early return");
                return;
            }

            if (this.isRecording)
            {
                Debug.Log("[SpeechToTextController][OnClearAndOpenANewBtnClick] Recording now, do nothing");
                return;
            }

            {
                if (this.noteView.IsCreateNewConfirmUiShow())
                {
                    this.noteView.ShowCreateNewConfirmUi(false);
                }
                else
                {
                    this.noteView.ShowCreateNewConfirmUi(true);
                }
            }
        }

        /// <summary>
        /// Shows the uploading message, sends the create-new request for the user's folder and
        /// empties the view immediately. The loading panel is hidden by the completion or error
        /// callback.
        /// </summary>
        public void ClearAndCreateNewNote()
        {
            //We use user's TellemexId as FolderPath to test function
            string inFolderPath = string.Empty;
            if ((null != VRMeetingDataManager.instance) && (null != VRMeetingDataManager.instance.UsersData) && (null != VRMeetingDataManager.instance.UsersData.Me) && (null != VRMeetingDataManager.instance.UsersData.Me.Profile))
            {
                inFolderPath = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            }

            this.noteView.SetLoadingText(LanguageManager.Instance.GetTextValue("STRING_PersonalNote_Uploading"));
            this.noteView.ShowLoading(true);

            VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
            ClearPersonalNoteContentModel actionModel = new ClearPersonalNoteContentModel();
            actionModel.Token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            actionModel.UnderFolder = inFolderPath;
            // The request reuses ClearPersonalNoteContentModel, which carries the same token and
            // folder fields.
            webHelper.CreateNewNoteRequest(actionModel, OnCreateNewNoteRequestComplete, OnCreateNewNoteRequestError);

            //Also clear view
            this.Clear();
        }

        private void OnCreateNewNoteRequestComplete(string inStr)
        {
            // Stops an earlier message coroutine so it cannot hide the loading panel early while a
            // new message is showing.
            if (delayShowCreatNoteMessageCoroutine != null)
            {
                StopCoroutine(delayShowCreatNoteMessageCoroutine);
                delayShowCreatNoteMessageCoroutine = null;
            }

            delayShowCreatNoteMessageCoroutine = StartCoroutine(DelayShowCreatNoteMessage());
        }

        /// <summary>
        /// Switches the loading text to the saved message, holds it for 0.3 seconds, then hides the
        /// loading panel.
        /// </summary>
        private IEnumerator DelayShowCreatNoteMessage()
        {
            this.noteView.SetLoadingText(LanguageManager.Instance.GetTextValue("STRING_PersonalNote_CreateNewSaved"));

            yield return new WaitForSeconds(0.3f);

            this.noteView.ShowLoading(false);
        }

        /// <summary>
        /// Hides the loading panel so the note does not stay stuck behind it after a failure.
        /// </summary>
        private void OnCreateNewNoteRequestError(string inErr)
        {
            Debug.LogError("[SpeechToTextController][OnCreateBewNoteRequestError] Error: " + inErr);
            this.noteView.ShowLoading(false);
        }

        /// <summary>
        /// Refused while recording. Otherwise toggles the language list, hiding it with 0.2 and
        /// showing it with 0 as the second argument.
        /// </summary>
        public void OnLanguageSelectionBtnClick()
        {
            Debug.Log("[SpeechToTextController][OnLanguageSelectionBtnClick]");
            if (this.isRecording)
            {
                Debug.Log("[SpeechToTextController][OnLanguageSelectionBtnClick] Recording now, do nothing");
                return;
            }

            if (null != this.noteView)
            {
                if(this.noteView.IsLanguageSelectionUiShow())
                {
                    this.noteView.ShowLanguageSelectionUi(false, 0.2f);
                }
                else
                {
                    this.noteView.ShowLanguageSelectionUi(true, 0f);
                }
            }
            else
            {
                Debug.LogError("[SpeechToTextController][OnLanguageSelectionBtnClick] note view is null");
            }
        }

        public bool IsPublic
        {
            get
            {
                return this.isPublic;
            }
        }

        /// <summary>
        /// Makes the note public, keeps the current selection look and stops any recording. It then
        /// raises the public-note update and a click event.
        /// </summary>
        public void OnPublicBtnClick()
        {
            if (null == this.noteView)
            {
                Debug.LogError("[SpeechToTextNoteController][OnPublicBtnClick][EarlyLeave] The menu view is null");
                return;
            }

            this.isPublic = true;

            if (this.isSelect)
            {
                this.noteView.SetAsPublicSelected();
            }
            else
            {
                this.noteView.SetAsPublicUnSelected();
            }

            // Recording is stopped after the public look is applied but before the public-note
            // update is broadcast.
            if (this.isRecording)
            {
                this.StopRecordingBtnClick();
            }

            EventBus.TriggerEvent(new UpdatePublicNoteEvent(this.gameObject, true));
            EventBus.TriggerEvent(new ClickEvent());

            //Note: Force set to dragged and unable to follow genie, because public balloon will be parent to other gameobject
            this.noteView.ForceSetDraggedAndNotFollowGenie();
        }

        /// <summary>
        /// Besides updating the view, this recomputes the offset from the current world position,
        /// so Update keeps the note where it now is instead of snapping it back.
        /// </summary>
        public void ForceSetDraggedAndNotFollowGenie()
        {
            this.noteView.ForceSetDraggedAndNotFollowGenie();

            //Save offset value again, because public board is a child of other transform, it will cause postion changed
            this.offsetWithCameraRig = this.transform.position - CommonComponent.VRSystem.instance.CameraRigRoot.transform.position;
        }

        /// <summary>
        /// Quietly ignored when there is no view. Otherwise it mirrors OnPublicBtnClick but leaves
        /// recording and the follow settings as they are.
        /// </summary>
        public void OnPrivateBtnClick()
        {
            if (null == this.noteView)
            {
                return;
            }

            this.isPublic = false;

            if (this.isSelect)
            {
                this.noteView.SetAsPrivateSelected();
            }
            else
            {
                this.noteView.SetAsPrivateUnSelected();
            }

            EventBus.TriggerEvent(new UpdatePublicNoteEvent(this.gameObject, false));
            EventBus.TriggerEvent(new ClickEvent());
        }

        /// <summary>
        /// Takes a snapshot for sharing. Position and rotation are world-space, and the rotation is
        /// stored as raw quaternion components.
        /// </summary>
        public SingleNoteData GetPublicNoteData()
        {
            return new SingleNoteData()
            {
                ownerId = this.ownerId,
                uid = this.Uid,
                title = "",
                text = this.noteView.InnerString,
                pos = new NotePosData(this.transform.position.x, this.transform.position.y, this.transform.position.z),
                rot = new NoteRotData(this.transform.rotation.x, this.transform.rotation.y, this.transform.rotation.z, this.transform.rotation.w)
            };
        }

        /// <summary>
        /// Applies shared data and marks the note public. The pose is written to the view's
        /// transform, and the public or selection look is not changed here.
        /// </summary>
        public void SetPublicNoteData(SingleNoteData inData)
        {
            this.ownerId = inData.ownerId;
            this.Uid = inData.uid;
            this.noteView.InnerString = inData.text;
            this.isPublic = true;
            this.noteView.transform.position = new Vector3(inData.pos.x, inData.pos.y, inData.pos.z);
            this.noteView.transform.rotation = new Quaternion(inData.rot.x, inData.rot.y, inData.rot.z, inData.rot.w);
        }

        public bool IsRecording
        {
            get
            {
                return this.isRecording;
            }
        }

        /// <summary>
        /// Refused while the language or create-new panel is open, while an annotation is recording
        /// or while the note is being dragged. After that it shows the red line, starts the
        /// recognizer with this note's callbacks, and marks the note and the user as recording.
        /// </summary>
        public void OnStartRecordingBtnClick()
        {
            Debug.Log("[SpeechToTextNoteController][OnStartRecordingBtnClick][Enter]");

            if ((this.noteView.IsLanguageSelectionUiShow()) || (this.noteView.IsCreateNewConfirmUiShow()))
            {
                Debug.Log("[SpeechToTextNoteController][OnStartRecordingBtnClick] Language selection UI or confirm UI is showing, early return");
                return;
            }

            // Annotation and speech recording are exclusive. The flag comes from the annotation
            // start and stop events.
            if(this.isAnnotationRecording)
            {
                return;
            }

            if (null != this.noteView)
            {
                // This check runs only after the annotation guard has already used the view.
                if(this.noteView.IsDragging())
                {
                    Debug.Log("[SpeechToTextNoteController][OnStartRecordingBtnClick] Users are dragging note, can not recording now");
                    return;
                }

                this.noteView.ShowRecordingRedline();
            }

            EventBus.TriggerEvent(new StartRecordingButtonClickEvent());

            //Note: We viste Microsoft's voice recognition website then we discoved it only support one language in one recognition instant.
            //If we remain English, can just only support one language.
            //https://azure.microsoft.com/en-us/services/cognitive-services/speech-to-text/
            if ((LanguageCode.zh_TW == languageCode) || (LanguageCode.zh_CN == languageCode))
            {
                // For zh_TW and zh_CN, en_US is passed as an alternative language. For every other
                // language no alternatives are passed.
                List<LanguageCode> altLanguageList = new List<LanguageCode>();
                altLanguageList.Add(LanguageCode.en_US);

                EventBus.TriggerEvent(new LocalStartSpeechToTextEventEx(OnSpeechToTextRecognize, OnSpeechToTextProcessingNotify, languageCode, altLanguageList));
            }
            else
            {
                EventBus.TriggerEvent(new LocalStartSpeechToTextEventEx(OnSpeechToTextRecognize, OnSpeechToTextProcessingNotify, languageCode, null));
            }
            
            // The shared flag, then isRecording, then the broadcast: the NoteStartRecordingEvent
            // goes out only after the local flags are set.
            this.StartRecognizing();

            this.isRecording = true;
            EventBus.TriggerEvent(new NoteStartRecordingEvent(this.gameObject));

            Debug.Log("[SpeechToTextNoteController][OnStartRecordingBtnClick][Leave]");
        }

        /// <summary>
        /// While the status is Recognizing or VoiceDetected the click is ignored and recording
        /// stays on. A later click, or a direct call to StopRecordingBtnClick, ends it.
        /// </summary>
        public void OnStopRecordingBtnClick()
        {
            if ((SpeechToTextHandlerProcessingStatus.Recognizing == this.currentSpeechToTextProcStatus) ||
                 (SpeechToTextHandlerProcessingStatus.VoiceDetected == this.currentSpeechToTextProcStatus))
            {
                //Early return, wait for recognition thread notify to stop, to make sure we get all results.
                return;
            }

            this.StopRecordingBtnClick();
        }

        /// <summary>
        /// The one pending stop coroutine. Starting a new one or cancelling clears the previous
        /// one, so at most one runs.
        /// </summary>
        private Coroutine tempCo = null;

        /// <summary>
        /// Wait speech to text processing then stop recording
        /// </summary>
        public void WaitSpeechToTextProcThenStopRecording()
        {
            // Restarts the wait, so repeated calls give one stop, not several.
            if(null != tempCo)
            {
                StopCoroutine(tempCo);
                tempCo = null;
            }
            tempCo = StartCoroutine(WaitSpeechToTextProcThenStopRecordingCoroutine());
        }

        /// <summary>
        /// Force stop wait speech recognizating status and stop recording
        /// </summary>
        public void StopWaitSpeechToTextProcThenStopRecording()
        {
            
            // Cancels a pending stop without touching the recording state.
            if (null != tempCo)
            {
                StopCoroutine(tempCo);
                tempCo = null;
            }
        }

        /// <summary>
        /// Yields a single frame and then stops recording whatever the status is. The status is
        /// only logged.
        /// </summary>
        private IEnumerator WaitSpeechToTextProcThenStopRecordingCoroutine()
        {
            Debug.Log("[WaitSpeechToTextProcThenStopRecordingCoroutine] currentSpeechToTextProcStatus : " + currentSpeechToTextProcStatus.ToString());
            yield return null;
            StopRecordingBtnClick();
        }

        /// <summary>
        /// While recognition is still in progress the blue processing line replaces the red one.
        /// Otherwise the line is hidden. Either way the status text is cleared and the stop events
        /// are raised.
        /// </summary>
        public void StopRecordingBtnClick()
        {
            if (null != this.noteView)
            {
                // RecognizingPartial counts as in progress here, although OnStopRecordingBtnClick
                // does not block on it.
                if ((SpeechToTextHandlerProcessingStatus.Recognizing == this.currentSpeechToTextProcStatus) ||
                 (SpeechToTextHandlerProcessingStatus.RecognizingPartial == this.currentSpeechToTextProcStatus) ||
                 (SpeechToTextHandlerProcessingStatus.VoiceDetected == this.currentSpeechToTextProcStatus))
                {
                    this.noteView.ShowProcessingBlueLine();
                }
                else
                {
                    this.noteView.HideRecordinRedline();
                }

                this.noteView.StatusText = string.Empty;
            }

            this.isRecording = false;
            EventBus.TriggerEvent(new StopRecordingButtonClickEvent());
            EventBus.TriggerEvent(new NoteStopRecordingEvent(this.gameObject));
        }

        public void SwitchToStartRecordingBtn()
        {
            if(null != this.noteView)
            {

            }
        }

        /*
         * Overrides
         */
        public override void Open(System.Action openCompleteCallback = null)
        {
            // The base open runs first. Then the note is marked open, which the teleport-seat
            // handlers require before they close it.
            base.Open(openCompleteCallback);

            this.isOpened = true;

            // Only the owner's note raises SubMenuOpenEvent.
            if(this.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                EventBus.TriggerEvent(new SubMenuOpenEvent());
            }

            //Show loading message
            this.noteView.SetLoadingText(LanguageManager.Instance.GetTextValue("STRING_Web_Request_Loading"));
            this.noteView.ShowLoading(true);

            //Request TellemexId as folder path to test function
            string inFolderPath = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
            GetPersonalNoteContentModel requestModel = new GetPersonalNoteContentModel();
            requestModel.Token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            requestModel.UnderFolder = inFolderPath;
            // The stored note is requested from the profile's TellemexId folder. The loading panel
            // stays up until one of the two callbacks runs.
            webHelper.GetPersonalNoteDataRequest(requestModel, OnGetPersonalNoteDataRequestComplete, OnGetPersonalNoteDataRequestError);
        }

        /// <summary>
        /// Shows the stored content and makes it the base for later appends. Empty data is logged
        /// and the note is left as it is, and the loading panel is hidden in every case.
        /// </summary>
        private void OnGetPersonalNoteDataRequestComplete(string inStr)
        {
            if( string.IsNullOrEmpty(inStr))
            {
                Debug.LogError("[SpeechToTextNoteController][OnGetPersonalNoteDataRequestComplete] Return data is null or empty");
            }
            else
            {
                GetPersonalNoteContentResultModel resultModel = JsonUtility.FromJson<GetPersonalNoteContentResultModel>(inStr);
                if (null != resultModel)
                {
                    this.SetDisplayString(resultModel.content);
                    // Without this, the next final result would be built on the old base and
                    // overwrite the loaded text.
                    this.latestWholeResultStr = resultModel.content;
                }
            }
            
            this.noteView.ShowLoading(false);
        }

        private void OnGetPersonalNoteDataRequestError(string inStr)
        {
            Debug.LogError("[SpeechToTextNoteController][OnGetPersonalNoteDataRequestError] Error : " + inStr);
            this.noteView.ShowLoading(false);
        }

        /// <summary>
        /// Clears the recording state locally and broadcasts that it stopped, then runs the base
        /// close and marks the note closed.
        /// </summary>
        public override void Close(System.Action closeCompleteCallback = null)
        {
            Debug.Log("[SpeechToTextNoteController][Close][Enter]");

            EventBus.TriggerEvent(new SubMenuCloseEvent());

            if (null != this.noteView)
            {
                this.noteView.HideRecordinRedline();
            }

            this.isRecording = false;
            EventBus.TriggerEvent(new NoteStopRecordingEvent(this.gameObject));

            base.Close(closeCompleteCallback);

            this.isOpened = false;

            base.OnDestroy();

            Debug.Log("[SpeechToTextNoteController][Close][Leave]");
        }

        /// <summary>
        /// Reports false, with an error log, when no view has been set.
        /// </summary>
        public bool IsDragged()
        {
            if(null != this.noteView)
            {
                return this.noteView.IsDragged();
            }
            else
            {
                Debug.LogError("Note view is null, please check it");
                return false;
            }
        }

        /// <summary>
        /// Handles the start of this note's own drag. It unshares a public note for the duration,
        /// detaches to world space and stops following the rig so Update does not fight the hand.
        /// </summary>
        private void OnStartDragging(object inHand)
        {
            isDragging = true;

            if (this.IsPublic)
            {
                EventBus.TriggerEvent(new UpdatePublicNoteEvent(this.gameObject, false));
            }

            // The parent is saved before detaching so OnEndDragging can restore it.
            this.parentTransform = this.transform.parent;

            this.transform.SetParent(null);

            CommonComponent.EventBus.TriggerEvent(new UiStartDragEvent(this.gameObject, (Hand)inHand));

            this.noteView.ShowDraggingIndicators();

            // Following is turned off last, after the drag event has been raised.
            canFollowGenie = false;
        }

        /// <summary>
        /// Reverses OnStartDragging: it re-shares a public note, restores the parent and hides the
        /// indicators. It then takes a new rig offset from where the note was dropped before
        /// following resumes.
        /// </summary>
        private void OnEndDragging(object inHand)
        {
            isDragging = false;

            if (this.IsPublic)
            {
                EventBus.TriggerEvent(new UpdatePublicNoteEvent(this.gameObject, true));
            }

            this.transform.SetParent(this.parentTransform);

            CommonComponent.EventBus.TriggerEvent(new UiStopDragEvent(this.gameObject, (Hand)inHand));

            this.noteView.HideDraggingIndicators();

            // For example, a rig root at (5, 0, 0) and a note dropped at (6, 1.5, 2) give an
            // offset of (1, 1.5, 2), which Update then keeps.
            this.offsetWithCameraRig = this.transform.position - CommonComponent.VRSystem.instance.CameraRigRoot.transform.position;

            canFollowGenie = true;
        }

        /// <summary>
        /// While another object is dragged, every child collider of this note is disabled so it
        /// cannot catch the drag.
        /// </summary>
        private void OnUiStartDrag(UiStartDragEvent inData)
        {
            if((null == inData) || (null == inData.DragGo))
            {
                Debug.LogError("The data or the drag game object is null");
                return;
            }

            // The note's own drag is ignored by instance id, so its colliders stay on while the
            // user holds it.
            if(inData.DragGo.GetInstanceID() == this.gameObject.GetInstanceID())
            {
                return;
            }

            Collider[] cols = this.gameObject.GetComponentsInChildren<Collider>();
            if(cols != null)
            {
                for(int i=0; i<cols.Length; i++)
                {
                    cols[i].enabled = false;
                }
            }
        }

        /// <summary>
        /// Enables the child colliders again when another object's drag ends.
        /// </summary>
        private void OnUiStopDrag(UiStopDragEvent inData)
        {
            if ((null == inData) || (null == inData.DragGo))
            {
                Debug.LogError("The data or the drag game object is null");
                return;
            }

            if (inData.DragGo.GetInstanceID() == this.gameObject.GetInstanceID())
            {
                return;
            }

            Collider[] cols = this.gameObject.GetComponentsInChildren<Collider>();
            if (cols != null)
            {
                for (int i = 0; i < cols.Length; i++)
                {
                    cols[i].enabled = true;
                }
            }

            // When the language panel or the create-new confirmation is open, the other buttons
            // are set disabled, since re-enabling the colliders would otherwise leave them usable.
            if (this.noteView.IsLanguageSelectionUiShow())
            {
                this.noteView.SetClearBtnEnable(false);
                this.noteView.SetCloseBtnEnable(false);
                this.noteView.SetCreateNewBtnEnable(false);
            }

            if (this.noteView.IsCreateNewConfirmUiShow())
            {
                this.noteView.SetClearBtnEnable(false);
                this.noteView.SetCloseBtnEnable(false);
                this.noteView.SetLanguageSelectionBtnEnable(false);
            }
        }

        /// <summary>
        /// These two handlers only track annotation recording, which OnStartRecordingBtnClick
        /// checks.
        /// </summary>
        private void OnAnnotationStartRecordingEvent(AnnotationStartRecordingEvent inEvent)
        {
            isAnnotationRecording = true;
        }

        private void OnAnnotationStopRecordingEvent(AnnotationStopRecordingEvent inEvent)
        {
            isAnnotationRecording = false;
        }

        /// <summary>
        /// Stores the language for the next recording start, marks it in the view and closes the
        /// list.
        /// </summary>
        public void OnLanguageBtnClick(SpchToTextLangSelectionBtnHelper inBtn)
        {
            languageCode = inBtn.BtnLanguageCode;
            
            Debug.Log("[SpeechToTextNoteController][OnLanguageBtnClick] language : " + languageCode.ToString());

            this.noteView.SelectLanguage(languageCode);
            this.noteView.ShowLanguageSelectionUi(false, 0.2f);
        }

        /// <summary>
        /// Runs each frame. While following, the note is placed at rig root plus offset, so it
        /// moves rigidly with the rig but does not turn with it.
        /// </summary>
        void Update()
        {
            if (canFollowGenie)
            {
                this.transform.position = this.offsetWithCameraRig + CommonComponent.VRSystem.instance.CameraRigRoot.transform.position;
            }
        }

        /// <summary>
        /// Only rotation teleports are handled. The offset is turned about world up by the angle
        /// and the note is turned to face the headset.
        /// </summary>
        private void OnStartTeleport(StartTeleportingEvent inEvent)
        {
            if(true == inEvent.isRotation)
            {
                // For example, an offset of (1, 0, 0) rotated by 90 degrees about up becomes (0,
                // 0, -1).
                this.offsetWithCameraRig = Quaternion.AngleAxis(inEvent.rotationAngle, Vector3.up) * this.offsetWithCameraRig;
                this.transform.position = this.offsetWithCameraRig + CommonComponent.VRSystem.instance.CameraRigRoot.transform.position;
                MenuUtil.FaceHmd(this.transform, Vector3.up);
            }
        }

        /// <summary>
        /// Closes an open note when entering or leaving a seat. The close still goes through
        /// OnCloseBtnClick, so an open language or confirm panel blocks it.
        /// </summary>
        private void OnTeleportEnterSeat(RequestTeleportEnterSeatEvent inEvent)
        {
            Debug.Log("[SpeechToTextNoteController][OnTeleportEnterSeat][Enter]");
            if (this.isOpened)
            {
                OnCloseBtnClick();
            }
            else
            {
                Debug.LogError("[SpeechToTextNoteController][OnTeleportEnterSeat] The note is not opened, but called close");
            }
            Debug.Log("[SpeechToTextNoteController][OnTeleportEnterSeat][Leave]");
        }

        private void OnTeleportExitSeat(RequestTeleportExitSeatEvent inEvent)
        {
            Debug.Log("[SpeechToTextNoteController][OnTeleportExitSeat][Enter]");
            if (this.isOpened)
            {
                OnCloseBtnClick();
            }
            else
            {
                Debug.LogError("[SpeechToTextNoteController][OnTeleportExitSeat] The note is not opened, but called close");
            }
            Debug.Log("[SpeechToTextNoteController][OnTeleportExitSeat][Leave]");
        }

        public bool IsLanguageSelectionUiShow()
        {
            return this.noteView.IsLanguageSelectionUiShow();
        }

        /// <summary>
        /// A missing saved data, setting or preferedLanguage gives en_US. Matching is exact and
        /// case-sensitive, so "zh-tw" or any unlisted value also gives en_US.
        /// </summary>
        private void LoadLanguageCodeFromSettings()
        {
            if ((null == VRMeetingDataManager.instance.PersonalSavedData) || (null == VRMeetingDataManager.instance.PersonalSavedData.CurrentData) ||
                (null == VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting) || (string.IsNullOrEmpty(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage)))
            {
                languageCode = LanguageCode.en_US;
                Debug.Log("[SpeechToTextNoteController][LoadLanguageCodeFromSettings] Early return, languageCode : " + languageCode.ToString());
                return;
            }

            Debug.Log("[SpeechToTextNoteController][LoadLanguageCodeFromSettings] preferedLanguage : " + VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage);
            switch (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage)
            {
                case "zh-TW":
                    languageCode = LanguageCode.zh_TW;
                    break;
                case "zh-CN":
                    languageCode = LanguageCode.zh_CN;
                    break;
                case "de-DE":
                    languageCode = LanguageCode.de_DE;
                    break;
                case "fr-FR":
                    languageCode = LanguageCode.fr_FR;
                    break;
                case "ja-JP":
                    languageCode = LanguageCode.ja_JP;
                    break;
                case "ko-KR":
                    languageCode = LanguageCode.ko_KR;
                    break;
                case "ru-RU":
                    languageCode = LanguageCode.ru_RU;
                    break;
                case "en-US":
                default:
                    languageCode = LanguageCode.en_US;
                    break;
            }

            Debug.Log("[SpeechToTextNoteController][LoadLanguageCodeFromSettings] Load language from settings, languageCode : " + languageCode.ToString());
        }

        /// <summary>
        /// Creates the create-new confirm dialog with error priority and gives it to the view.
        /// Confirming runs ClearAndCreateNewNote, and both confirm and cancel close the
        /// confirmation.
        /// </summary>
        private void InitNoteCreateNewConfirmDialog()
        {
            CommonConfirmMessageMenuController tempDialogController = VRMeetingDialogManager.instance.InstantiateDialog("UploadAndClearNoteDialog", VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox,
                "STRING_MessageMenu_Title_UploadAndClearNote", "STRING_MessageMenu_Message_UploadAndClearNote", OnNoteCreateNewConfirmDialogConfirmed, OnNoteCreateNewConfirmDialogCanceled);
            this.noteView.SetCreateNewConfirmDialog(tempDialogController);
        }

        /// <summary>
        /// The create-new request starts before the confirmation is hidden.
        /// </summary>
        private void OnNoteCreateNewConfirmDialogConfirmed()
        {
            ClearAndCreateNewNote();
            this.noteView.ShowCreateNewConfirmUi(false);
        }

        private void OnNoteCreateNewConfirmDialogCanceled()
        {
            this.noteView.ShowCreateNewConfirmUi(false);
        }

        /// <summary>
        /// Same pattern for the clear dialog. Confirming runs ClearNote, and both confirm and
        /// cancel hide the clear confirmation.
        /// </summary>
        private void InitNoteClearConfirmDialog()
        {
            CommonConfirmMessageMenuController tempDialogController = VRMeetingDialogManager.instance.InstantiateDialog("ClearNoteDialog", VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox,
                "STRING_MessageMenu_Title_ClearNote", "STRING_MessageMenu_Message_ClearNote", OnNoteClearConfirmDialogConfirmed, OnNoteClearConfirmDialogCanceled);
            this.noteView.SetClearConfirmDialog(tempDialogController);
        }

        private void OnNoteClearConfirmDialogConfirmed()
        {
            ClearNote();
            this.noteView.ShowClearConfirmUi(false);
        }

        private void OnNoteClearConfirmDialogCanceled()
        {
            this.noteView.ShowClearConfirmUi(false);
        }
    }
}
