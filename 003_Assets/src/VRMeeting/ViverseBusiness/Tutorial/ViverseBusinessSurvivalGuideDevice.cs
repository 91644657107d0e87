/*
 * Runs an in-headset tutorial on teleporting, turning, the sync menu, the minimap and the
 * calendar, in either a controller variant or a hand-tracking variant. Update polls
 * CheckToStartTutorial every frame in qualifying meeting rooms. Saved pass flags and the input
 * device in use then decide whether to start, to offer a tutorial for a newly used device after a
 * 10 second wait, or to do nothing. GoThroughMainStep is the one place that advances: it closes
 * out the old step, fires the events the new step needs, shows its panel and rewires its buttons.
 * Every run ends in ResetTutorial.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events.Minimap;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.Tutorial;
using VRMeeting.ViverseHomeUI.Events;
using VerseHomeUI;

namespace VRMeeting.ViverseBusiness.Tutorial
{
    /// <summary>
    /// Run state is split between private fields here and static flags on TutorialFundation
    /// (isSurvivalGuideStart, isSurvivalGuidePassed, isWaitingSurvivalGuideStart,
    /// isStartHandTrackingTutorial, isPlayerTeleportingReset). Those statics belong to the type
    /// rather than to this instance. Everything that ends a run goes through ResetTutorial so that
    /// the statics return to idle as well.
    /// </summary>
    public class ViverseBusinessSurvivalGuideDevice : TutorialFundation
    {
        /// <summary>
        /// Declaration order is not the walk order. GetNextMainStep defines the sequence, and
        /// GetMainStepUIPrefab maps each value to its panel. None means no step is active; it is
        /// both the starting value and the value that follows the last step.
        /// </summary>
        private enum GuideStep
        {
            None,
            TutorialPersonalOffice,
            TutorialHandtrackingTeleportStart,
            TutorialTeleport,
            TutorialTurn,
            TutorialHandtrackingTeleportEnd,
            TutorialSyncButton,
            TutorialOpenMap,
            TutorialMapInfo,
            TutorialMapGridView,
            TutorialOpenCalendar,
            TutorialCalendarViewSession,
            TutorialCalendarJoinSession,
            TutorialCalendarCreateSession,
            TutorialCongratulationEnd,
        }

        /// <summary>
        /// One panel object per step, assigned in the Inspector. Only the panel held in
        /// currentMainStepUI is shown. ResetTutorial calls SetActive on every one of these and on
        /// Hint, so it expects all of them to be assigned.
        /// </summary>
        [SerializeField] GameObject TutorialPersonalOffice;
        [SerializeField] GameObject TutorialSyncButton;
        [SerializeField] GameObject TutorialHandTrackingTeleportStart;
        [SerializeField] GameObject TutorialTeleport;
        [SerializeField] GameObject TutorialTurn;
        [SerializeField] GameObject TutorialHandTrackingTeleportEnd;
        [SerializeField] GameObject TutorialOpenMap;
        [SerializeField] GameObject TutorialMapInfo;
        [SerializeField] GameObject TutorialMapGridView;
        [SerializeField] GameObject TutorialOpenCalendar;
        [SerializeField] GameObject TutorialCalendarViewSession;
        [SerializeField] GameObject TutorialCalendarCreateSession;
        [SerializeField] GameObject TutorialCalendarJoinSession;
        [SerializeField] GameObject TutorialCongratulationEnd;
        /// <summary>
        /// One shared popup for short messages such as the cannot-reach notice. ShowHint fills its
        /// text and places it, and most step transitions hide it again.
        /// </summary>
        [SerializeField] GameObject Hint;

        /// <summary>
        /// Non-null while a confirm dialog (skip, or new-device tutorial) is open. Every input
        /// handler returns early while it is set, so gestures made behind the dialog do not move
        /// the tutorial on.
        /// </summary>
        private ViverseHomeDialog tutorialConfirmDialogueController = null;
        /// <summary>
        /// Localization key of the hint currently shown, kept so a language change can translate it
        /// again.
        /// </summary>
        private string tempHintKey = "";

        /// <summary>
        /// Set 2.5 seconds after CheckToLandingGroundEvent and not cleared by ResetTutorial. Until
        /// it is set, CheckToStartTutorial refuses to start.
        /// </summary>
        private bool isLandingGround = false;
        private bool isSettingPanelOpen = false;

        /// <summary>
        /// currentMainStepUI is the panel of the current step. preStepUI holds the previous panel
        /// only so that ShowMainStepUI can place the new panel relative to it.
        /// </summary>
        private GameObject currentMainStepUI = null;
        private GameObject preStepUI = null;
        private GuideStep currentGuideStep = GuideStep.None;
        /// <summary>
        /// Last step for which EnableNextStep ran. It is compared with currentGuideStep so the Next
        /// button and the trigger highlight are enabled at most once per step.
        /// </summary>
        private GuideStep tempGuideStep = GuideStep.None;
        /// <summary>
        /// bTeleporting marks that a real (non-rotation) teleport began during the teleport step,
        /// and the stop event only counts while it is set. isTeleportDone and isTurnDone record
        /// completion, so repeated events are ignored and a replayed voice becomes the generic
        /// next-step clip.
        /// </summary>
        private bool bTeleporting = false;
        private bool isTeleportDone = false;
        private bool isTurnDone = false;

        /// <summary>
        /// Copy of isControllerPules taken when the skip dialog opens, and written back on resume.
        /// </summary>
        private bool tempControllerPules = false;

        /// <summary>
        /// isControlTypeDifferent means one variant is saved as passed and the user is now on the
        /// other kind of device. tempChangeControlType records which type caused this, so the
        /// choice can be confirmed again after the delay.
        /// </summary>
        private bool isControlTypeDifferent = false;
        private ControllerType tempChangeControlType = ControllerType.UnKnow;

        /// <summary>
        /// Handlers are subscribed on enable and removed in OnDisable with the same list, so a
        /// disabled object receives none of these events. Keep the two lists matched when adding a
        /// handler.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CheckToLandingGroundEvent>(OnCheckToLandingGroundEvent);
            EventBus.StartListeningEvent<CheckToStartTutorialEvent>(OnCheckToStartTutorialEvent);
            EventBus.StartListeningEvent<GoToOtherOfficeEvent>(OnGoToOtherOfficeEvent);
            EventBus.StartListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenClose);

            EventBus.StartListeningEvent<SyncMenuOpenedEvent>(OnOpenedSyncMenu);
            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);

            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StartListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            EventBus.StartListeningEvent<TutorialCannotTeleportEvent>(OnCannotTeleport);

            EventBus.StartListeningEvent<TutorialHandTrackingTeleportEvent>(OnTutorialHandTrackingTeleportEvent);
            EventBus.StartListeningEvent<TutorialChangeLanguageEvent>(OnTutorialChangeLanguageEvent);
            EventBus.StartListeningEvent<TutorialHandTrackingTeleportPinchDownEvent>(OnTutorialHandTrackingTeleportPinchDownEvent);

            EventBus.StartListeningEvent<ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChangedEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CheckToLandingGroundEvent>(OnCheckToLandingGroundEvent);
            EventBus.StopListeningEvent<CheckToStartTutorialEvent>(OnCheckToStartTutorialEvent);
            EventBus.StopListeningEvent<GoToOtherOfficeEvent>(OnGoToOtherOfficeEvent);
            EventBus.StopListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenClose);

            EventBus.StopListeningEvent<SyncMenuOpenedEvent>(OnOpenedSyncMenu);
            EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);

            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            EventBus.StopListeningEvent<TutorialCannotTeleportEvent>(OnCannotTeleport);

            EventBus.StopListeningEvent<TutorialHandTrackingTeleportEvent>(OnTutorialHandTrackingTeleportEvent);
            EventBus.StopListeningEvent<TutorialChangeLanguageEvent>(OnTutorialChangeLanguageEvent);
            EventBus.StopListeningEvent<TutorialHandTrackingTeleportPinchDownEvent>(OnTutorialHandTrackingTeleportPinchDownEvent);

            EventBus.StopListeningEvent<ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChangedEvent);
        }

        /// <summary>
        /// Resets only when a run is in progress, so the shared static flags and the two locks do
        /// not outlive this object.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[OnDestroy]");

            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuideStart)
            {
                Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[OnDestroy]: reset tutorial");
                ResetTutorial();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Each frame, this returns until the data manager, the session, the current room data
            // and the business manager all exist. After that it acts only in container, persistent
            // or dynamic org-type meetings.
            if (VRMeetingDataManager.instance == null)
            {
                return;
            }
            if (VRMeetingDataManager.instance.SessionData == null)
            {
                return;
            }
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return;
            }
            if (VRMeetingViverseForBusinessManager.Instance == null)
            {
                return;
            }
            if (VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) ||
                VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) ||
                VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                // While a run is active, this drives the haptic pulse and pins the hint's local
                // rotation. Otherwise it polls CheckToStartTutorial, whose own gates decide when a
                // run actually begins.
                if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuideStart)
                {
                    if (isControllerPules)
                    {
                        UpdateHapticPulse();
                    }

                    if (Hint != null)
                    {
                        if (Hint.activeSelf)
                        {
                            Hint.transform.localRotation = new Quaternion(0, 0, 0, 0);
                        }
                    }
                }
                else
                {
                    CheckToStartTutorial();
                }
            }
        }

        private void OnCheckToLandingGroundEvent(CheckToLandingGroundEvent theEvent)
        {
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[OnCheckToLandingGroundEvent]");
            // A coroutine is used instead of setting the flag directly, so the tutorial cannot
            // start during the first 2.5 seconds after landing. Each event starts its own
            // coroutine, and extra events only set the same flag again.
            StartCoroutine(DelayLandingGround());
        }

        private IEnumerator DelayLandingGround()
        {
            yield return new WaitForSeconds(2.5f);

            isLandingGround = true;
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[OnCheckToLandingGroundEvent] isLandingGround");
        }

        /// <summary>
        /// Requests an immediate start check instead of waiting for the next Update.
        /// </summary>
        private void OnCheckToStartTutorialEvent(CheckToStartTutorialEvent theEvent)
        {
            CheckToStartTutorial();
        }

        /// <summary>
        /// Moving to another office abandons the current run without saving progress.
        /// isSurvivalGuidePassed is cleared, so the next room re-derives it from saved data.
        /// </summary>
        private void OnGoToOtherOfficeEvent(GoToOtherOfficeEvent theEvent)
        {
            ResetTutorial();
        }

        /// <summary>
        /// Derives isSurvivalGuidePassed and isControlTypeDifferent from the two saved pass flags
        /// and the device in use now. Example: the controller tutorial is saved, the hand-tracking
        /// one is not, and hands are detected. tempChangeControlType becomes HandTracking,
        /// isControlTypeDifferent is set and the guide is left unpassed. The same save while
        /// holding controllers counts as passed. With both flags false, the full first-run tutorial
        /// starts without the different-type path.
        /// </summary>
        private void CheckSurvivalGuidePassed()
        {
            if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed &&
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed)
            {
                isControlTypeDifferent = false;
                TutorialFundation.isSurvivalGuidePassed = true;
            }
            else if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed &&
                !VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed)
            {
                isControlTypeDifferent = false;
                TutorialFundation.isSurvivalGuidePassed = false;
            }
            else if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed)
            {
                // In this branch the controller variant is saved and the hand-tracking variant is
                // not. Only detected hands count as a change of device.
                if (GetControllerType() == ControllerType.HandTracking)
                {
                    tempChangeControlType = ControllerType.HandTracking;
                    isControlTypeDifferent = true;
                    TutorialFundation.isSurvivalGuidePassed = false;
                }
                else
                {
                    isControlTypeDifferent = false;
                    TutorialFundation.isSurvivalGuidePassed = true;
                }
            }
            else if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed)
            {
                // Hand tracking is saved and the controller variant is not. Only a moving
                // controller with a known model counts here. Idle controllers give UnKnow, so the
                // guide is treated as passed.
                if ((GetControllerType() != ControllerType.HandTracking) && (GetControllerType() != ControllerType.UnKnow))
                {
                    tempChangeControlType = GetControllerType();
                    isControlTypeDifferent = true;
                    TutorialFundation.isSurvivalGuidePassed = false;
                }
                else
                {
                    isControlTypeDifferent = false;
                    TutorialFundation.isSurvivalGuidePassed = true;
                }
            }
        }

        /// <summary>
        /// Every gate returns without side effects, so Update can call this each frame until all of
        /// them clear. The gates need VR mode, loaded room data, a room other than the home room,
        /// and no open settings panel or system menu. They also need no version check in progress,
        /// no run pending or active, and landing finished.
        /// </summary>
        private void CheckToStartTutorial()
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                return;
            }
            if (VRMeetingDataManager.instance == null)
            {
                return;
            }
            if (VRMeetingDataManager.instance.SessionData == null)
            {
                return;
            }
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                return;
            }
            if (VRMeetingViverseForBusinessManager.Instance == null)
            {
                return;
            }

            if (VRMeetingJoinRoomManager.CurrentRoomType == JoinRoomType.MyHome)
            {
                return;
            }

            if (isSettingPanelOpen)
            {
                return;
            }

            if (isSystemInputMenuOpen)
            {
                return;
            }

            if (VRMeetingVersionControlManager.instance.IsCheckingVersion)
            {
                return;
            }

            if (isWaitingSurvivalGuideStart)
            {
                return;
            }

            if (isSurvivalGuideStart)
            {
                return;
            }

            if (!isLandingGround)
            {
                return;
            }

            // The different-device branch takes priority. It marks a run as waiting, so later
            // frames stop at the isWaitingSurvivalGuideStart gate during the 10 second delay.
            CheckSurvivalGuidePassed();
            if (isControlTypeDifferent)
            {
                TutorialFundation.isWaitingSurvivalGuideStart = true;
                StartCoroutine(DelayToCheckNewControllerTutorial());
                return;
            }

            if (!isSurvivalGuidePassed)
            {
                // Set before anything else so that the next frame's call stops at the
                // isSurvivalGuideStart gate instead of starting a second run. The variant is
                // chosen once, here, from the device in use at start.
                TutorialFundation.isSurvivalGuideStart = true;
                Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[CheckToStartTutorial]: " +
                    " Start Tutorial");
                if (GetControllerType() == ControllerType.HandTracking)
                {
                    Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[CheckToStartTutorial]: Need hand tracking tutorial");
                    isStartHandTrackingTutorial = true;
                }
                else
                {
                    Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[CheckToStartTutorial]: Need controller tutorial");
                    isStartHandTrackingTutorial = false;
                }

                EventBus.TriggerEvent(new TutorialStartEvent());
                StartCoroutine(DelayToStartTutorial());
            }
        }

        /// <summary>
        /// After 10 seconds this reads the device again. The run starts only if the user is still
        /// on the type that caused the check; otherwise the guide is marked passed for this session
        /// without saving. On the start path isControlTypeDifferent stays true, so
        /// GoThroughMainStep first shows the new-tutorial confirm dialog instead of a step. The
        /// waiting flag is cleared at the end of every path.
        /// </summary>
        private IEnumerator DelayToCheckNewControllerTutorial()
        {
            yield return new WaitForSeconds(10f);
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial]");
            if (tempChangeControlType == ControllerType.HandTracking)
            {
                if (GetControllerType() == ControllerType.HandTracking)
                {
                    isSurvivalGuideStart = true;
                    isStartHandTrackingTutorial = true;
                    Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial]: " +
                        " Start Hand Tracking Tutorial");
                    EventBus.TriggerEvent(new TutorialStartEvent());
                    InitVoiceOver();
                    GoThroughMainStep();
                }
                else
                {
                    isControlTypeDifferent = false;
                    isSurvivalGuideStart = false;
                    isSurvivalGuidePassed = true;
                }
            }
            else if (tempChangeControlType != ControllerType.UnKnow)
            {
                if ((GetControllerType() != ControllerType.HandTracking) &&
                    (GetControllerType() != ControllerType.UnKnow))
                {
                    isSurvivalGuideStart = true;
                    isStartHandTrackingTutorial = false;
                    Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial]: " +
                        " Start Controller Tutorial");
                    EventBus.TriggerEvent(new TutorialStartEvent());
                    InitVoiceOver();
                    GoThroughMainStep();
                }
                else
                {
                    isControlTypeDifferent = false;
                    isSurvivalGuideStart = false;
                    isSurvivalGuidePassed = true;
                }
            }
            TutorialFundation.isWaitingSurvivalGuideStart = false;
        }

        /// <summary>
        /// The first step is shown 0.1 seconds after voice-over setup and tutorial mode are
        /// enabled.
        /// </summary>
        private IEnumerator DelayToStartTutorial()
        {
            InitVoiceOver();
            EnableTutorialMode();

            yield return new WaitForSeconds(0.1f);

            GoThroughMainStep();
        }

        /// <summary>
        /// Walks the fixed chain None, PersonalOffice, Teleport, Turn, SyncButton, OpenMap,
        /// MapInfo, MapGridView, OpenCalendar, CalendarViewSession, CalendarJoinSession,
        /// CalendarCreateSession, CongratulationEnd. Any value without a case, including
        /// CongratulationEnd and the two hand-tracking teleport steps, yields None. The per-step
        /// effects in GoThroughMainStep rely on this order; for example, MapInfo turns off the
        /// light that OpenMap turned on.
        /// </summary>
        private GuideStep GetNextMainStep()
        {
            switch (currentGuideStep)
            {
                case GuideStep.None:
                    return GuideStep.TutorialPersonalOffice;

                case GuideStep.TutorialPersonalOffice:
                    return GuideStep.TutorialTeleport;

                case GuideStep.TutorialTeleport:
                    return GuideStep.TutorialTurn;

                case GuideStep.TutorialTurn:
                    return GuideStep.TutorialSyncButton;

                case GuideStep.TutorialSyncButton:
                    return GuideStep.TutorialOpenMap;

                case GuideStep.TutorialOpenMap:
                    return GuideStep.TutorialMapInfo;

                case GuideStep.TutorialMapInfo:
                    return GuideStep.TutorialMapGridView;

                case GuideStep.TutorialMapGridView:
                    return GuideStep.TutorialOpenCalendar;

                case GuideStep.TutorialOpenCalendar:
                    return GuideStep.TutorialCalendarViewSession;
                case GuideStep.TutorialCalendarViewSession:
                    return GuideStep.TutorialCalendarJoinSession;

                case GuideStep.TutorialCalendarJoinSession:
                    return GuideStep.TutorialCalendarCreateSession;

                case GuideStep.TutorialCalendarCreateSession:
                    return GuideStep.TutorialCongratulationEnd;
            }
            return GuideStep.None;
        }

        /// <summary>
        /// Returns null for None, so no panel is shown when no step is current.
        /// </summary>
        private GameObject GetMainStepUIPrefab()
        {
            GameObject rObj = null;
            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    rObj = TutorialPersonalOffice;
                    break;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    rObj = TutorialHandTrackingTeleportStart;
                    break;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    rObj = TutorialHandTrackingTeleportEnd;
                    break;
                case GuideStep.TutorialTeleport:
                    rObj = TutorialTeleport;
                    break;
                case GuideStep.TutorialTurn:
                    rObj = TutorialTurn;
                    break;
                case GuideStep.TutorialSyncButton:
                    rObj = TutorialSyncButton;
                    break;
                case GuideStep.TutorialOpenMap:
                    rObj = TutorialOpenMap;
                    break;
                case GuideStep.TutorialMapInfo:
                    rObj = TutorialMapInfo;
                    break;
                case GuideStep.TutorialMapGridView:
                    rObj = TutorialMapGridView;
                    break;
                case GuideStep.TutorialOpenCalendar:
                    rObj = TutorialOpenCalendar;
                    break;
                case GuideStep.TutorialCalendarViewSession:
                    rObj = TutorialCalendarViewSession;
                    break;
                case GuideStep.TutorialCalendarJoinSession:
                    rObj = TutorialCalendarJoinSession;
                    break;
                case GuideStep.TutorialCalendarCreateSession:
                    rObj = TutorialCalendarCreateSession;
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    rObj = TutorialCongratulationEnd;
                    break;
            }

            return rObj;
        }

        /// <summary>
        /// The single place a step advances. It is called by the Next button, by the sync-menu and
        /// hand-tracking handlers, and by both start paths. Telemetry-out and button disabling act
        /// on the old step before currentGuideStep changes. After that, the new step's events,
        /// telemetry-in, panel, voice, highlight and pulse follow.
        /// </summary>
        private void GoThroughMainStep()
        {
            // A new-device tutorial is pending. If the device has changed again, the guide is
            // treated as passed; otherwise the user is asked through a confirm dialog. The flag is
            // cleared just after the dialog opens, so the confirm callback's call back into this
            // method takes the normal path and shows the first step.
            if (isControlTypeDifferent)
            {
                Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[GoThroughMainStep] Controller type different");
                if (tempChangeControlType != GetControllerType())
                {
                    Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[GoThroughMainStep] " +
                        " Need different control type tutorial, but now the type doesn't different " +
                        "");
                    isControlTypeDifferent = false;
                    TutorialFundation.isSurvivalGuidePassed = true;
                    return;
                }

                string sTitle = "STRING_Viverse_Tutorial_NewTutorial_Title";
                string sContent = "STRING_Viverse_Tutorial_NewTutorial_Content";
                string sConfirmBtn = "STRING_BtnHint_Start";
                string sCancelBtn = "STRING_Viverse_Tutorial_Btn_SkipTutorial";
                SetOpenConfirmDialogue(sTitle, sContent, sConfirmBtn, sCancelBtn,
                    delegate {
                        // The variant is decided on confirm, from the device in use at that
                        // moment.
                        VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref tutorialConfirmDialogueController);
                        if (GetControllerType() == ControllerType.HandTracking)
                        {
                            isStartHandTrackingTutorial = true;
                        }
                        else
                        {
                            isStartHandTrackingTutorial = false;
                        }
                        GoThroughMainStep(); },
                    OnCancelDifferentTypeTutorial);

                isControlTypeDifferent = false;
                return;
            }

            // Logs leaving the old step with the default Next type. When the current step is None,
            // nothing is sent.
            SendTelemetryOut();

            GameObject nextBtnObj = GetMainStepNextBtn();
            if (nextBtnObj != null)
            {
                nextBtnObj.GetComponent<InteractButton>().SetBtnEnable(false);
            }

            // Voice, pulse and hint from the old step are stopped so none of them carries into the
            // new step.
            StopVoiceOver();
            StopControllerPulse();

            Hint.SetActive(false);

            // Example: from TutorialTurn the next step is TutorialSyncButton. The turn panel is
            // hidden and kept in preStepUI for placing the sync panel.
            currentGuideStep = GetNextMainStep();
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[GoThroughMainStep]:  " + currentGuideStep.ToString());
            preStepUI = currentMainStepUI;

            if (currentMainStepUI != null)
            {
                currentMainStepUI.SetActive(false);
            }
            currentMainStepUI = GetMainStepUIPrefab();

            // Side effects keyed to the step just entered. The first step sets lockSyncMenu and
            // lockTeleportTurn and closes the sync menu. Teleport and turn clear lockTeleportTurn,
            // and the sync step clears lockSyncMenu. Each map and calendar step switches off the
            // light the previous step switched on and switches on its own, which depends on the
            // order in GetNextMainStep.
            if (currentGuideStep == GuideStep.TutorialPersonalOffice)
            {
                lockSyncMenu = true;
                lockTeleportTurn = true;
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
                Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[GoThroughMainStep]:  Is Hand Tracking: " + isStartHandTrackingTutorial.ToString());
            }
            else if (currentGuideStep == GuideStep.TutorialHandtrackingTeleportStart ||
                currentGuideStep == GuideStep.TutorialTeleport || currentGuideStep == GuideStep.TutorialTurn)
            {
                lockTeleportTurn = false;
                if (isStartHandTrackingTutorial)
                {
                    if (currentGuideStep == GuideStep.TutorialTurn)
                    {
                        EventBus.TriggerEvent(new TutorialHandTrackingShowRotationEvent());
                    }
                }
            }
            else if (currentGuideStep == GuideStep.TutorialSyncButton)
            {
                lockSyncMenu = false;
            }
            else if (currentGuideStep == GuideStep.TutorialOpenMap)
            {
                EventBus.TriggerEvent(new SetMiniMapTutorialBtnLightEvent(true));
            }
            else if (currentGuideStep == GuideStep.TutorialMapInfo)
            {
                EventBus.TriggerEvent(new SetMiniMapTutorialBtnLightEvent(false));
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
                EventBus.TriggerEvent(new OpenMinimapEvent(true));
            }
            else if (currentGuideStep == GuideStep.TutorialMapGridView)
            {
                EventBus.TriggerEvent(new ShowGridViewMapTutorialEvent());
                EventBus.TriggerEvent(new ShowMiniMapGridBtnTutorialLightEvent(true));
            }
            else if (currentGuideStep == GuideStep.TutorialOpenCalendar)
            {
                EventBus.TriggerEvent(new ShowMiniMapGridBtnTutorialLightEvent(false));
                EventBus.TriggerEvent(new CloseMinimapEvent());
                EventBus.TriggerEvent(new PDSOpenSyncMenuEvent(Hand.RIGHT));
                EventBus.TriggerEvent(new SetCalendarTutorialBtnLightEvent(true));
            }
            else if (currentGuideStep == GuideStep.TutorialCalendarViewSession)
            {
                EventBus.TriggerEvent(new SetCalendarTutorialBtnLightEvent(false));
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
                EventBus.TriggerEvent(new ShowCalendarForTutorialEvent(true));
                EventBus.TriggerEvent(new ShowTutorialSessionItemLightEvent(true));
            }
            else if (currentGuideStep == GuideStep.TutorialCalendarJoinSession)
            {
                EventBus.TriggerEvent(new ShowTutorialJoinSessionLightEvent(true));
                EventBus.TriggerEvent(new ShowTutorialSessionItemLightEvent(false));
            }
            else if (currentGuideStep == GuideStep.TutorialCalendarCreateSession)
            {
                EventBus.TriggerEvent(new ShowTutorialJoinSessionLightEvent(false));
                EventBus.TriggerEvent(new ShowTutorialCreateSessionLightEvent(true));
            }
            else if (currentGuideStep == GuideStep.TutorialCongratulationEnd)
            {
                EventBus.TriggerEvent(new ShowTutorialCreateSessionLightEvent(false));
                EventBus.TriggerEvent(new ShowCalendarForTutorialEvent(false));
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
                // Progress is saved when the final panel is entered, before the user presses its
                // button.
                SaveTutorial();
            }

            SendTelemetryIn();

            // Skip and Next listeners are removed and added again each time because the panel
            // objects are reused from run to run. Without RemoveAllListeners, a panel shown in a
            // second run would call its handler more than once per press.
            if (currentMainStepUI != null)
            {
                ShowMainStepUI();

                GameObject skipBtnObj = GetMainStepSkipBtn();
                if (skipBtnObj != null)
                {
                    skipBtnObj.GetComponent<InteractButton>().OnPressedEvent.RemoveAllListeners();
                    skipBtnObj.GetComponent<InteractButton>().OnPressedEvent.AddListener(OnClickSkipTutorialBtn);
                }

                nextBtnObj = GetMainStepNextBtn();
                if (nextBtnObj != null)
                {
                    // Next starts disabled. On the final step it ends the run; on every other step
                    // it advances.
                    nextBtnObj.GetComponent<InteractButton>().SetBtnEnable(false);
                    nextBtnObj.GetComponent<InteractButton>().OnPressedEvent.RemoveAllListeners();
                    
                    if (currentGuideStep == GuideStep.TutorialCongratulationEnd)
                    {
                        nextBtnObj.GetComponent<InteractButton>().OnPressedEvent.AddListener(OnEndTutorial);
                    }
                    else
                    {
                        nextBtnObj.GetComponent<InteractButton>().OnPressedEvent.AddListener(GoThroughMainStep);
                    }
                    // Steps not listed here (Teleport, Turn and SyncButton) keep Next disabled
                    // until the user acts. EnableNextStep turns it on after a teleport or a turn,
                    // and opening the sync menu advances the sync step directly.
                    if ((currentGuideStep == GuideStep.TutorialPersonalOffice) ||
                        (currentGuideStep == GuideStep.TutorialOpenMap) ||
                        (currentGuideStep == GuideStep.TutorialMapInfo) ||
                        (currentGuideStep == GuideStep.TutorialMapGridView) ||
                        (currentGuideStep == GuideStep.TutorialOpenCalendar) ||
                        (currentGuideStep == GuideStep.TutorialCalendarViewSession) ||
                        (currentGuideStep == GuideStep.TutorialCalendarJoinSession) ||
                        (currentGuideStep == GuideStep.TutorialCalendarCreateSession) ||
                        (currentGuideStep == GuideStep.TutorialCongratulationEnd))
                    {
                        nextBtnObj.GetComponent<InteractButton>().SetBtnEnable(true);
                    }
                }
            }

            // Voice, highlight and pulse run last, so they refer to the step just entered.
            PlayMainStepVoice();

            SetControllerHightLight();

            SetControllerPluse();
        }

        /// <summary>
        /// The recorded highlight id and all highlights are cleared first, so at most one button is
        /// highlighted per step, and hand tracking gets none. Teleport and turn use the touch pad,
        /// the sync step uses the application-menu button, and every other step uses the trigger.
        /// </summary>
        private void SetControllerHightLight()
        {
            tempHighLightButtonId = ButtonId.NOT_IMPLEMENTED_BUTTON;
            HideAllControllerButtonsHighlight();

            if (GetControllerType() == ControllerType.HandTracking)
            {
                return;
            }

            if ((currentGuideStep == GuideStep.TutorialTurn) || (currentGuideStep == GuideStep.TutorialTeleport))
            {
                ShowControllerButtonHighlight(ButtonId.TOUCH_PAD);
            }
            else if (currentGuideStep == GuideStep.TutorialSyncButton)
            {
                ShowControllerButtonHighlight(ButtonId.APPLICATION_MENU);
            }
            else
            {
                ShowControllerButtonHighlight(ButtonId.TRIGGER);
            }
        }

        /// <summary>
        /// No pulse for hand tracking or on the final panel.
        /// </summary>
        private void SetControllerPluse()
        {
            if (GetControllerType() == ControllerType.HandTracking)
            {
                return;
            }

            if (currentGuideStep != GuideStep.TutorialCongratulationEnd)
            {
                StartControllerPulse();
            }
        }

        /// <summary>
        /// Called when a teleport or a turn is detected. Example: two rotation events arrive in
        /// TutorialTurn. The first sets tempGuideStep to TutorialTurn and enables Next, and the
        /// second returns at the guard.
        /// </summary>
        private void EnableNextStep()
        {
            if (tempGuideStep == currentGuideStep)
            {
                return;
            }
            tempGuideStep = currentGuideStep;

            GameObject nextBtnObj = GetMainStepNextBtn();
            if (nextBtnObj != null)
            {
                nextBtnObj.GetComponent<InteractButton>().SetBtnEnable(true);
            }

            ShowControllerButtonHighlight(ButtonId.TRIGGER);
            StartControllerPulse();
        }

        /// <summary>
        /// Clears every map and calendar light and closes the sync menu, minimap and calendar
        /// whatever the active step was, since a skip can happen at any step. Telemetry and saving
        /// run before ResetTutorial because reset clears currentGuideStep and
        /// isStartHandTrackingTutorial, which both read. isSurvivalGuidePassed is set after reset
        /// because reset clears it.
        /// </summary>
        private void OnSkipTutorial()
        {
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[OnSkipTutorial]");
            EventBus.TriggerEvent(new SetMiniMapTutorialBtnLightEvent(false));
            EventBus.TriggerEvent(new SetCalendarTutorialBtnLightEvent(false));
            EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());

            EventBus.TriggerEvent(new ShowMiniMapGridBtnTutorialLightEvent(false));
            EventBus.TriggerEvent(new CloseMinimapEvent());

            EventBus.TriggerEvent(new ShowTutorialSessionItemLightEvent(false));
            EventBus.TriggerEvent(new ShowTutorialJoinSessionLightEvent(false));
            EventBus.TriggerEvent(new ShowTutorialCreateSessionLightEvent(false));
            EventBus.TriggerEvent(new ShowCalendarForTutorialEvent(false));

            SendTelemetryOut("Skip");
            SaveTutorial();
            ResetTutorial();

            isSurvivalGuidePassed = true;
            EventBus.TriggerEvent(new TutorialSkipEvent());
        }

        /// <summary>
        /// Declining the new-device tutorial marks both variants as passed and saves, so neither
        /// device triggers the offer again.
        /// </summary>
        private void OnCancelDifferentTypeTutorial()
        {
            ResetTutorial();

            isSurvivalGuidePassed = true;

            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed = true;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);

            EventBus.TriggerEvent(new TutorialSkipEvent());
        }

        /// <summary>
        /// Saving already happened when the final step was entered. ResetTutorial leaves
        /// isSurvivalGuidePassed false, so the next Update re-derives it from the saved flags. If
        /// only one variant is saved and the other device is now in use, the new-device offer can
        /// follow.
        /// </summary>
        private void OnEndTutorial()
        {
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[OnEndTutorial]");
            ResetTutorial();

            EventBus.TriggerEvent(new TutorialDoneEvent());
        }

        /// <summary>
        /// Returns the shared flags, both locks, step tracking, panel height and highlight state to
        /// idle. It stops voice and pulse, closes any confirm dialog, hides every panel and the
        /// hint, and then disables tutorial mode. isLandingGround and the saved pass flags are left
        /// as they are.
        /// </summary>
        private void ResetTutorial()
        {
            isWaitingSurvivalGuideStart = false;
            isSurvivalGuideStart = false;
            isSurvivalGuidePassed = false;
            lockSyncMenu = false;
            lockTeleportTurn = false;

            bTeleporting = false;
            isTeleportDone = false;
            isTurnDone = false;

            isStartHandTrackingTutorial = false;
            isControlTypeDifferent = false;

            currentGuideStep = GuideStep.None;
            tempGuideStep = GuideStep.None;
            currentMainStepUI = null;
            preStepUI = null;

            tutorualPanelHeight = tutorualPanelInitHeight;
            tempHighLightButtonId = ButtonId.NOT_IMPLEMENTED_BUTTON;
            StopVoiceOver();
            StopControllerPulse();
            HideAllControllerButtonsHighlight();
            if (tutorialConfirmDialogueController != null)
            {
                VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref tutorialConfirmDialogueController);
            }

            TutorialPersonalOffice.SetActive(false);
            TutorialSyncButton.SetActive(false);
            TutorialHandTrackingTeleportStart.SetActive(false);
            TutorialTurn.SetActive(false);
            TutorialTeleport.SetActive(false);
            TutorialHandTrackingTeleportEnd.SetActive(false);
            TutorialOpenMap.SetActive(false);
            TutorialMapInfo.SetActive(false);
            TutorialMapGridView.SetActive(false);
            TutorialOpenCalendar.SetActive(false);
            TutorialCalendarViewSession.SetActive(false);
            TutorialCalendarJoinSession.SetActive(false);
            TutorialCalendarCreateSession.SetActive(false);
            TutorialCongratulationEnd.SetActive(false);
            Hint.SetActive(false);
            DisableTutorialMode();
        }

        /// <summary>
        /// Records only the variant that ran: a hand-tracking run sets the hand-tracking flag, and
        /// any other run sets the controller flag. CheckSurvivalGuidePassed needs both set before
        /// it treats the guide as fully passed.
        /// </summary>
        private void SaveTutorial()
        {
            isSurvivalGuidePassed = true;

            if (isStartHandTrackingTutorial)
            {
                Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[SaveTutorial]:  Hand Tracking");
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed = true;
            }
            else
            {
                Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[SaveTutorial]:  Controller");
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = true;
            }

            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[SaveTutorial]:  End");
        }

        /// <summary>
        /// Opens the skip-or-resume dialog. The pulse state is copied before StopControllerPulse so
        /// that OnResumeTutorial can restore the value from before the dialog. Highlights are
        /// hidden, but tempHighLightButtonId is kept for resume.
        /// </summary>
        private void OnClickSkipTutorialBtn()
        {
            if (currentMainStepUI != null)
            {
                currentMainStepUI.SetActive(false);
            }
            StopVoiceOver();

            string sTitle = "STRING_Viverse_Tutorial_SkipTutorial_Title";
            string sContent = "STRING_Viverse_Tutorial_SkipTutorial_Content";
            string sConfirmBtn = "STRING_MessageMenu_Btn_Skip";
            string sCancelBtn = "STRING_MessageMenu_Btn_Resume";
            SetOpenConfirmDialogue(sTitle, sContent, sConfirmBtn, sCancelBtn, OnSkipTutorial, OnResumeTutorial);

            tempControllerPules = isControllerPules;
            StopControllerPulse();

            Hint.SetActive(false);
            HideAllControllerButtonsHighlight();
        }

        /// <summary>
        /// Shows the panel again, placed in front of the player, and replays the step's voice,
        /// which is the next-step clip for a finished teleport or turn. It then restores the pulse
        /// flag and shows any recorded highlight again.
        /// </summary>
        private void OnResumeTutorial()
        {
            StopVoiceOver();
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref tutorialConfirmDialogueController);
            if (currentMainStepUI != null)
            {
                ShowMainStepUI();
            }
            PlayMainStepVoice();

            isControllerPules = tempControllerPules;

            if (tempHighLightButtonId != ButtonId.NOT_IMPLEMENTED_BUTTON)
            {
                ShowControllerButtonHighlight(tempHighLightButtonId);
            }
        }

        /// <summary>
        /// While the settings panel is open, CheckToStartTutorial will not start a run.
        /// </summary>
        private void OnSettingPanelOpenClose(SettingPanelOpenCloseEvent theEvent)
        {
            isSettingPanelOpen = theEvent.isOpen;
        }

        /// <summary>
        /// Opening the sync menu completes the sync step by advancing to OpenMap. At OpenMap or
        /// OpenCalendar, reopening the menu lights the target button again, because closing the
        /// menu turns those lights off.
        /// </summary>
        private void OnOpenedSyncMenu(SyncMenuOpenedEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            Hint.SetActive(false);

            if (currentGuideStep == GuideStep.TutorialSyncButton)
            {
                GoThroughMainStep();
                ShowControllerButtonHighlight(ButtonId.TRIGGER);
            }
            else if (currentGuideStep == GuideStep.TutorialOpenMap)
            {
                EventBus.TriggerEvent(new SetMiniMapTutorialBtnLightEvent(true));
            }
            else if (currentGuideStep == GuideStep.TutorialOpenCalendar)
            {
                EventBus.TriggerEvent(new ShowMiniMapGridBtnTutorialLightEvent(false));
                EventBus.TriggerEvent(new CloseMinimapEvent());
                EventBus.TriggerEvent(new SetCalendarTutorialBtnLightEvent(true));
            }
        }

        /// <summary>
        /// Turns off both menu button lights; OnOpenedSyncMenu turns the relevant one back on.
        /// </summary>
        private void OnCloseSyncMenu(PDSSyncMenuIsClosedEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            EventBus.TriggerEvent(new SetMiniMapTutorialBtnLightEvent(false));
            EventBus.TriggerEvent(new SetCalendarTutorialBtnLightEvent(false));
        }

        // Hand Tracking --------
        private void OnTutorialHandTrackingTeleportEvent(TutorialHandTrackingTeleportEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // At TutorialHandtrackingTeleportStart, an enable event advances and hides the
            // rotation tip 0.1 seconds later. At TutorialHandtrackingTeleportEnd, a disable event
            // marks the teleport done and advances.
            if (currentGuideStep == GuideStep.TutorialHandtrackingTeleportStart)
            {
                if (theEvent.isEnable)
                {
                    GoThroughMainStep();
                    StartCoroutine(DelayHideRotaionTip());
                }
            }
            else if (currentGuideStep == GuideStep.TutorialHandtrackingTeleportEnd)
            {
                if (!theEvent.isEnable)
                {
                    isTeleportDone = true;
                    GoThroughMainStep();
                }
            }
        }

        /// <summary>
        /// Fires the hide event 0.1 seconds after it is started, by which time GoThroughMainStep
        /// has already run for the new step.
        /// </summary>
        private static IEnumerator DelayHideRotaionTip()
        {
            yield return new WaitForSeconds(0.1f);
            EventBus.TriggerEvent(new TutorialHandTrackingHideRotationEvent());
        }

        private void OnTutorialHandTrackingTeleportPinchDownEvent(TutorialHandTrackingTeleportPinchDownEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // During the teleport step, a pinch hides the hint.
            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                Hint.SetActive(false);
            }
        }
        // Hand Tracking --------

        // Change Language
        private void OnTutorialChangeLanguageEvent(TutorialChangeLanguageEvent theEvent)
        {
            // Translates the visible hint again from tempHintKey. A hidden hint gets its text on
            // the next ShowHint.
            if (Hint != null)
            {
                if(Hint.activeSelf)
                {
                    Hint.transform.Find("hint/Text (TMP)").GetComponent<TMPro.TextMeshProUGUI>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(tempHintKey);
                }
            }
        }


        private void OnStartTeleporting(StartTeleportingEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // In TutorialTurn, the first rotation completes the step at once.
            if (currentGuideStep == GuideStep.TutorialTurn)
            {
                if (theEvent.isRotation && !isTurnDone)
                {
                    isTurnDone = true;
                    EnableNextStep();
                    PlayVoiceOver("Tutorial_Next", 0.5f);
                    return;
                }
            }
            else if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                // In TutorialTeleport, a non-rotation start only sets bTeleporting; completion
                // waits for OnStopTeleporting.
                if (!theEvent.isRotation)
                {
                    bTeleporting = true;
                    return;
                }
            }
        }

        private void OnStopTeleporting(StopTeleportingEvent theEvent)
        {
            // isPlayerTeleportingReset swallows one non-rotation stop and then clears itself. This
            // check comes before the passed and dialog gates, so the flag is consumed in those
            // cases too.
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isPlayerTeleportingReset && !theEvent.isRotation)
            {
                VRMeeting.Altatro.Tutorial.TutorialFundation.isPlayerTeleportingReset = false;
                return;
            }

            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                // A teleport counts only if it started during this step, so a stop left over from
                // before the step is ignored.
                if (bTeleporting && !isTeleportDone)
                {
                    isTeleportDone = true;
                    bTeleporting = false;

                    if (currentMainStepUI != null)
                    {
                        // The panel hidden while aiming is shown again before Next is enabled.
                        currentMainStepUI.SetActive(true);
                    }
                    EnableNextStep();
                    PlayVoiceOver("Tutorial_Next", 0.5f);
                }
            }
        }

        /// <summary>
        /// In the controller variant, the panel and the hint are hidden while a teleport target is
        /// being aimed, and OnStopSearchingTeleportingPoint shows the panel again.
        /// </summary>
        private void OnStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // In the hand-tracking variant only the hint is hidden; the panel stays as it is.
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isStartHandTrackingTutorial)
            {
                if (Hint.activeSelf)
                {
                    Hint.SetActive(false);
                }
                return;
            }

            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                if (currentMainStepUI != null)
                {
                    currentMainStepUI.SetActive(false);
                }
                Hint.SetActive(false);
            }
        }

        private void OnStopSearchingTeleportingPoint(StopSearchingTeleportingPointEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isStartHandTrackingTutorial)
            {
                if (Hint.activeSelf)
                {
                    Hint.SetActive(false);
                }
                return;
            }

            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                ShowMainStepUI();
            }
        }

        /// <summary>
        /// A failed teleport during the teleport step shows the cannot-reach hint.
        /// </summary>
        private void OnCannotTeleport(TutorialCannotTeleportEvent theEvent)
        {
            if (VRMeeting.Altatro.Tutorial.TutorialFundation.isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                ShowHint("STRING_Tutorial_SurvivalGuide_PersonalOffice_Hint_CantReach");
            }
        }

        /// <summary>
        /// inFocus false means a system menu has taken input. CheckToStartTutorial waits until
        /// input focus returns.
        /// </summary>
        private void OnControllerManagerInputFocusChangedEvent(ControllerManagerInputFocusChangedEvent theEvent)
        {
            Debug.Log("[ViverseBusinessSurvivalGuideDevice]:[OnControllerManagerInputFocusChangedEvent]: " + theEvent.inFocus.ToString());
            isSystemInputMenuOpen = !theEvent.inFocus;
        }

        /// <summary>
        /// Requires currentMainStepUI to be non-null. The first panel of a run is placed from the
        /// player alone, and later panels are given the previous panel's transform. The
        /// hand-tracking layout is applied after placement.
        /// </summary>
        private void ShowMainStepUI()
        {
            currentMainStepUI.SetActive(true);
            TutorialViverseHomePanelController panel = currentMainStepUI.GetComponent<TutorialViverseHomePanelController>();
            if (panel != null)
            {
                if (preStepUI == null)
                {
                    panel.MoveInFrontOfPlayerWithRotation(null);
                }
                else
                {
                    panel.MoveInFrontOfPlayerWithRotation(preStepUI.transform);
                }
            }
            if (panel != null)
            {
                if (isStartHandTrackingTutorial)
                {
                    panel.SetupHandTrackingUI();
                }
            }
        }

        private void ShowHint(string sKey)
        {
            tempHintKey = sKey;
            // Expects a child at hint/Text (TMP) carrying a TextMeshPro text component.
            Hint.transform.Find("hint/Text (TMP)").GetComponent<TMPro.TextMeshProUGUI>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(sKey);
            Hint.SetActive(true);

            // The world position is the head position lowered by 0.5, plus the offset MenuUtil
            // returns for 1.2. Example: a head at height 1.6 gives a base height of 1.1 before the
            // offset is added.
            Vector3 vec3OffSet = MenuUtil.GetPlayerFrontRelativePosition(1.2f);
            Vector3 vPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            vPosition.y -= 0.5f;
            Vector3 position = vPosition + vec3OffSet;

            CameraRigTracker faceTracker = Hint.GetComponent<CameraRigTracker>();
            if (faceTracker == null)
            {
                // The tracker is added on first use and reused after that.
                faceTracker = Hint.AddComponent<CameraRigTracker>();
            }
            faceTracker.enabled = true;
            faceTracker.SetTargetTransform(Hint.transform);
            faceTracker.SetWorldPosition(position);

            MenuUtil.FaceHmd(Hint.transform, Vector3.up);
            // Only yaw is kept, so the hint stays upright after turning to face the headset.
            Hint.transform.eulerAngles = new Vector3(0, Hint.transform.eulerAngles.y, 0);

            // When a panel is current, the tracker is switched off and the hint is parented under
            // the panel, 0.375 below its origin. It then moves with the panel, and the position
            // computed above is overridden.
            if (currentMainStepUI != null)
            {
                faceTracker.enabled = false;
                Hint.transform.SetParent(currentMainStepUI.transform);
                Hint.transform.localPosition = new Vector3(0, -0.375f, 0);
                Hint.transform.eulerAngles = Vector3.zero;
            }
        }

        /// <summary>
        /// Picks the voice clip for each step. Teleport and turn first choose the next-step clip
        /// once done, then the hand-tracking clip, then one clip per controller family from
        /// GetControllerType. If none of these match, sFileName keeps its initial value.
        /// </summary>
        private void PlayMainStepVoice()
        {
            string sFileName = "";
            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    sFileName = "Tutorial_VFB_Welcome";
                    break;
                case GuideStep.TutorialSyncButton:
                    if (isStartHandTrackingTutorial)
                    {
                        sFileName = "Tutorial_OpenMenu_HandTracking";
                    }
                    else
                    {
                        sFileName = "Tutorial_OpenMenu_Controller";
                    }
                    break;
                case GuideStep.TutorialTeleport:
                    if (isTeleportDone)
                    {
                        sFileName = "Tutorial_Next";
                    }
                    else if (isStartHandTrackingTutorial)
                    {
                        sFileName = "Tutorial_Teleport_HandTracking";
                    }
                    else if (GetControllerType() == ControllerType.Thumbstick)
                    {
                        sFileName = "Tutorial_Teleport_ThumbStick";
                    }
                    else if (GetControllerType() == ControllerType.Trackpad)
                    {
                        sFileName = "Tutorial_Teleport_TrackPad";
                    }
                    else if (GetControllerType() == ControllerType.PAC)
                    {
                        sFileName = "Tutorial_Teleport_PAC";
                    }
                    break;
                case GuideStep.TutorialTurn:
                    if (isTurnDone)
                    {
                        sFileName = "Tutorial_Next";
                    }
                    else if (VRMeeting.Altatro.Tutorial.TutorialFundation.isStartHandTrackingTutorial)
                    {
                        sFileName = "Tutorial_Turn_HandTracking";
                    }
                    else if (GetControllerType() == ControllerType.Thumbstick)
                    {
                        sFileName = "Tutorial_Turn_ThumbStick";
                    }
                    else if (GetControllerType() == ControllerType.Trackpad)
                    {
                        sFileName = "Tutorial_Turn_TrackPad";
                    }
                    else if (GetControllerType() == ControllerType.PAC)
                    {
                        sFileName = "Tutorial_Turn_PAC";
                    }
                    break;
                case GuideStep.TutorialOpenMap:
                    sFileName = "Tutorial_VFB_MapOpen";
                    break;
                case GuideStep.TutorialMapInfo:
                    sFileName = "Tutorial_VFB_MapA";
                    break;
                case GuideStep.TutorialMapGridView:
                    sFileName = "Tutorial_VFB_MapB";
                    break;
                case GuideStep.TutorialOpenCalendar:
                    sFileName = "Tutorial_VFB_CalendarOpen";
                    break;
                case GuideStep.TutorialCalendarViewSession:
                    sFileName = "Tutorial_VFB_CalendarA";
                    break;
                case GuideStep.TutorialCalendarJoinSession:
                    sFileName = "Tutorial_VFB_CalendarB";
                    break;
                case GuideStep.TutorialCalendarCreateSession:
                    sFileName = "Tutorial_VFB_CalendarC";
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    sFileName = "Tutorial_VFB_Finish";
                    break;
            }
            PlayVoiceOver(sFileName, 0.5f);
        }

        /// <summary>
        /// Detected hands take priority over controllers. Controllers count only while one of them
        /// is moving; the dominant hand's render model then maps to Trackpad, Thumbstick or PAC.
        /// Idle controllers or an unlisted model give UnKnow. Example: with the right hand dominant
        /// and a moving right controller of a thumbstick model, the result is Thumbstick.
        /// </summary>
        private ControllerType GetControllerType()
        {
            if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected ||
                HandTrackingSystem.instance.RightHandManager.IsHandDetected)
            {
                return ControllerType.HandTracking;
            }
            else if (VRMeetingUserActivityDetector.instance.IsLeftControllerMoving ||
                VRMeetingUserActivityDetector.instance.IsRightControllerMoving)
            {
                VRControllerRenderModelType eControllerType;
                if (VRSystem.instance.RightControllerManager.isDominantHand)
                {
                    eControllerType = VRSystem.instance.RightControllerManager.GetRenderModelType();
                }
                else
                {
                    eControllerType = VRSystem.instance.LeftControllerManager.GetRenderModelType();
                }
                switch (eControllerType)
                {
                    case VRControllerRenderModelType.Vive:
                    case VRControllerRenderModelType.FocusFinch:
                        return ControllerType.Trackpad;
                    case VRControllerRenderModelType.Horus:
                    case VRControllerRenderModelType.Focus:
                    case VRControllerRenderModelType.Oculus:
                    case VRControllerRenderModelType.OculusQuest:
                    case VRControllerRenderModelType.Index:
                        return ControllerType.Thumbstick;
                    case VRControllerRenderModelType.Phone:
                        return ControllerType.PAC;
                    default:
                        break;
                }
            }

            return ControllerType.UnKnow;
        }

        /// <summary>
        /// Both button lookups return null when no panel is current. Otherwise they expect the
        /// panel controller component on that panel.
        /// </summary>
        private GameObject GetMainStepSkipBtn()
        {
            if (currentMainStepUI == null)
            {
                return null;
            }

            return currentMainStepUI.GetComponent<TutorialViverseHomePanelController>().GetSkipBtn();
        }

        private GameObject GetMainStepNextBtn()
        {
            if (currentMainStepUI == null)
            {
                return null;
            }

            return currentMainStepUI.GetComponent<TutorialViverseHomePanelController>().GetNextBtn();
        }

        /// <summary>
        /// Opens the dialog into tutorialConfirmDialogueController, the field the input handlers
        /// check before acting. Hand-tracking runs get the hand-tracking dialog layout.
        /// </summary>
        private void SetOpenConfirmDialogue(string sTitle, string sContent, string sConfirmBtn, string sCancelBtn, System.Action confirmCallback, System.Action cancelCallback)
        {
            VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref tutorialConfirmDialogueController, "");
            tutorialConfirmDialogueController.SetDialogue(sTitle, sContent, sConfirmBtn, sCancelBtn,
                confirmCallback, cancelCallback, true);
            if (isStartHandTrackingTutorial)
            {
                tutorialConfirmDialogueController.SetupHandTrackingUI();
            }
        }

        /// <summary>
        /// Page-in telemetry for the step just entered. Only welcome, sync, turn, teleport,
        /// hand-tracking teleport start and finish send a page name, with hand-tracking names where
        /// the variant matters. Map and calendar steps send nothing.
        /// </summary>
        private void SendTelemetryIn()
        {
            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Handtracking_Welcome"));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Welcome"));
                    }
                    break;
                case GuideStep.TutorialSyncButton:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Handtracking_OpenVIVERSEMenu"));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_OpenVIVERSEMenu"));
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Handtracking_Teleport"));
                    break;
                case GuideStep.TutorialTurn:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Handtracking_Turn"));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Turn"));
                    }
                    break;
                case GuideStep.TutorialTeleport:
                    EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Teleport"));
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Handtracking_Finish"));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageInEvent("Tutorial_Finish"));
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    break;
            }
        }

        /// <summary>
        /// Page-out counterpart, sent for the step being left, using the same step set and page
        /// names as SendTelemetryIn. sType defaults to Next, and OnSkipTutorial passes Skip.
        /// </summary>
        private void SendTelemetryOut(string sType = "Next")
        {
            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Handtracking_Welcome", sType));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Welcome", sType));
                    }
                    break;
                case GuideStep.TutorialSyncButton:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Handtracking_OpenVIVERSEMenu", sType));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_OpenVIVERSEMenu", sType));
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Handtracking_Teleport", sType));
                    break;
                case GuideStep.TutorialTurn:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Handtracking_Turn", sType));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Turn", sType));
                    }
                    break;
                case GuideStep.TutorialTeleport:
                    EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Teleport", sType));
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Handtracking_Finish", sType));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new UIPageOutEvent("Tutorial_Finish", sType));
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    break;
            }
        }
    }
}
