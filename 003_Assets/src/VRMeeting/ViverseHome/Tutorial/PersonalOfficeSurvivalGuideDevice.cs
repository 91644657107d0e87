/*
 * Runs a first-use tutorial. It checks saved progress and the input device in use, then decides
 * whether to start a full guide, a shortened guide, or none. A started guide walks a GuideStep
 * state machine that shows one panel at a time, plays voice-over, highlights and pulses controller
 * buttons, and sends page-in and page-out telemetry. Update polls CheckToStartTutorial until a
 * guide starts; after that, EventBus handlers for menu, teleport, hand-tracking and dialog events
 * decide when a step is done and call GoThroughMainStep or EnableNextStep. An open confirm dialog
 * pauses every step handler, ResetTutorial returns all state to idle, and SaveTutorial records
 * completion in saved data.
 */
using System.Collections;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.NewLobby.Events;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.Tutorial;
using VRMeeting.ViverseHome.Tutorial;
using VerseHomeUI;

namespace VRMeeting.ViverseHome.Tutorial
{
    /// <summary>
    /// Many of the progress flags used here are not declared in this class and come from
    /// TutorialFundation, along with the voice-over, pulse and highlight helpers. These include
    /// isSurvivalGuideStart, isSurvivalGuidePassed, isWaitingSurvivalGuideStart,
    /// isStartHandTrackingTutorial, isPlayerTeleportingReset, lockSyncMenu and lockTeleportTurn.
    /// This class decides when those flags change and in what order.
    /// </summary>
    public class PersonalOfficeSurvivalGuideDevice : TutorialFundation
    {
        #region Inspector Reference

        /// <summary>
        /// Scene panels, one per GuideStep. GetMainStepUIPrefab maps the current step to one of the
        /// ten step panels, and ResetTutorial deactivates every one of them.
        /// </summary>
        [SerializeField]
        GameObject TutorialPersonalOffice;
        [SerializeField]
        GameObject TutorialSyncButton;
        [SerializeField]
        GameObject TutorialSyncMenu;
        [SerializeField]
        GameObject TutorialAddressBook;
        [SerializeField]
        GameObject TutorialCloseSyncMenu;
        [SerializeField]
        GameObject TutorialHandTrackingTeleportStart;
        [SerializeField]
        GameObject TutorialTeleport;
        [SerializeField]
        GameObject TutorialTurn;
        [SerializeField]
        GameObject TutorialHandTrackingTeleportEnd;
        [SerializeField]
        GameObject TutorialCongratulationEnd;
        /// <summary>
        /// ResetTutorial moves TutorialTools and TutorialWindows back under
        /// TutorialPersonalOffice's parent and deactivates them.
        /// </summary>
        [SerializeField]
        GameObject TutorialTools;
        [SerializeField]
        GameObject TutorialWindows;
        /// <summary>
        /// Shared floating hint. ShowHint writes localized text into its "hint/Text (TMP)" child
        /// and positions it, and most step changes, searches and the skip dialog hide it again.
        /// </summary>
        [SerializeField]
        GameObject Hint;
        /// <summary>
        /// OnFriendGraphReceivedFriendRequestChanged shows one of these two adding-friend hints,
        /// and OnPDSSyncMenuIsOpenedEvent dismisses them.
        /// </summary>
        [SerializeField]
        GameObject TutorialAddingFriendControllerHint;
        [SerializeField]
        GameObject TutorialAddingFriendHandGestureHint;
        [SerializeField]
        GameObject TutorialWhatsNewCard;
        /// <summary>
        /// OnReleaseBasketballEvent shows the basketball card on the first ball release. The pet
        /// card is the what's-new card, which CheckToStartTutorial opens once in MyHome.
        /// </summary>
        [SerializeField]
        GameObject TutorialBasketballCard;
        [SerializeField]
        GameObject TutorialPlayWithPetCard;
        [SerializeField]
        GameObject TutorialExploreCameraCard;

        #endregion

        /// <summary>
        /// Localization key of the last ShowHint call. OnTutorialChangeLanguageEvent uses it to
        /// re-translate a hint that is still visible.
        /// </summary>
        private string tempHintKey = "";
        /// <summary>
        /// Non-null while a tutorial confirm dialog is open. Every step handler returns early while
        /// it is set, so the guide stays frozen until the dialog's callbacks destroy it.
        /// </summary>
        private ViverseHomeDialog tutorialConfirmDialogueController;
        /// <summary>
        /// Mirrors SettingPanelOpenCloseEvent. While it is true, CheckToStartTutorial neither
        /// starts a guide nor runs the reset teleport.
        /// </summary>
        private bool isSettingPanelOpen = false;
        /// <summary>
        /// Tracks whether the sync menu is open. OnOpenedSyncMenu and OnCloseSyncMenu set it before
        /// their guards, so it stays accurate while the guide is idle. GoThroughMainStep reads it
        /// on entering AddressBook or CloseSyncMenu to decide whether to show the reopen hint.
        /// </summary>
        private bool isViverseMenuEnable = false;

        /// <summary>
        /// The panel of the active step. preStepUI below keeps the previous panel, so
        /// ShowMainStepUI can place the new panel relative to it.
        /// </summary>
        private GameObject currentMainStepUI;
        private GameObject preStepUI;

        /// <summary>
        /// Fallback destination for the reset teleport, used when no object named ExitSpawnPos is
        /// found in the scene. It is paired with Vector3.back as the facing argument.
        /// </summary>
        private Vector3 backupSpawnPos = new Vector3(-2f, 0.1f, 0f);
        #region Guide Step Process
        /// <summary>
        /// The order of steps comes from GetNextMainStep, not from these numbers. Full mode runs
        /// PersonalOffice, SyncButton, SyncMenu, AddressBook (only when friend graph is supported),
        /// CloseSyncMenu, Teleport, Turn, CongratulationEnd. Simple mode starts at SyncButton, goes
        /// to CloseSyncMenu, then Teleport, Turn and CongratulationEnd.
        /// </summary>
        enum GuideStep
        {
            None = 0,
            TutorialPersonalOffice = 1,
            TutorialSyncButton = 2,
            TutorialSyncMenu = 3,
            TutorialAddressBook = 4,
            TutorialCloseSyncMenu = 5,
            TutorialHandtrackingTeleportStart = 6,
            TutorialTeleport = 7,
            TutorialTurn = 8,
            TutorialHandtrackingTeleportEnd = 9,
            TutorialCongratulationEnd = 10,
        }
        /// <summary>
        /// currentGuideStep is the active step. tempGuideStep records the step for which
        /// EnableNextStep last ran, so that method acts at most once per step.
        /// </summary>
        private GuideStep currentGuideStep = GuideStep.None;
        private GuideStep tempGuideStep = GuideStep.None;

        //Teleport
        GameObject exitSpawnPos;
        /// <summary>
        /// Set together with isPlayerTeleportingReset by the reset event and cleared by
        /// CheckToStartTutorial on use. This sends the reset teleport once instead of every frame.
        /// </summary>
        bool readyToTeleportToResetPosition = false;
        /// <summary>
        /// bTeleporting records that a non-rotation teleport started during the Teleport step;
        /// OnStopTeleporting requires it, so a stop with no matching start does not finish the
        /// step. isTeleportDone and isTurnDone latch completion and make PlayMainStepVoice choose
        /// Tutorial_Next for those steps.
        /// </summary>
        bool bTeleporting = false;
        bool isTeleportDone = false;
        bool isTurnDone = false;

        //Control Pules
        bool tempControllerPules = false;

        //New control
        bool isControlTypeDifferent = false;
        /// <summary>
        /// The device the pending second guide targets, set by CheckSurvivalGuidePassed. It is
        /// either HandTracking or the exact controller type reported then (Thumbstick, Trackpad or
        /// PAC). GoThroughMainStep compares it against the live type.
        /// </summary>
        ControllerType tempChangeControlType;

        /// <summary>
        /// Set when the new-device dialog is opened. GetNextMainStep then starts at SyncButton and
        /// skips PersonalOffice, SyncMenu and AddressBook.
        /// </summary>
        bool isSimpleTutorialMode = false;

        #endregion

        #region MonoBehavior

        void Start()
        {
        }

        /// <summary>
        /// Subscribes every handler. OnDisable removes the same set, so any event added here needs
        /// a matching StopListeningEvent there, or a disabled component would keep reacting to it.
        /// </summary>
        void OnEnable()
        {
            EventBus.StartListeningEvent<CheckToStartTutorialEvent>(OnCheckToStartTutorialEvent);
            EventBus.StartListeningEvent<ResetToStartTutorialEvent>(OnResetToStartTutorialEvent);
            EventBus.StartListeningEvent<VRMeeting.ViverseHomeUI.Events.GoToOtherOfficeEvent>(OnGoToOtherOfficeEvent);

            // Voice Over
            EventBus.StartListeningEvent<VoiceOverPlayedEvent>(OnVoiceOverPlayedEvent);

            // Event
            EventBus.StartListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenClose);
            EventBus.StartListeningEvent<SyncMenuOpenedEvent>(OnOpenedSyncMenu);
            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
            EventBus.StartListeningEvent<PDSOpenLeftWedgeEvent>(OnOpenSyncMenuLeftWedge);
            EventBus.StartListeningEvent<PDSOpenRightWedgeEvent>(OnOpenSyncMenuRightWedge);
            EventBus.StartListeningEvent<PDSCloseLeftWedgeEvent>(OnCloseLeftWedge);
            EventBus.StartListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
            EventBus.StartListeningEvent<VRMeeting.Events.TeleportEvents.StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StartListeningEvent<VRMeeting.Events.TeleportEvents.StopTeleportingEvent>(OnStopTeleporting);
            EventBus.StartListeningEvent<VRMeeting.Events.TeleportEvents.StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<VRMeeting.Events.TeleportEvents.StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            EventBus.StartListeningEvent<TutorialCannotTeleportEvent>(OnCannotTeleport);

            EventBus.StartListeningEvent<EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StartListeningEvent<ExitDressingRoomEvent>(OnExitDressingRoomEvent);

            EventBus.StartListeningEvent<TutorialHandTrackingTeleportEvent>(OnTutorialHandTrackingTeleportEvent);
            EventBus.StartListeningEvent<VRMeeting.Tutorial.Event.TutorialChangeLanguageEvent>(OnTutorialChangeLanguageEvent);
            EventBus.StartListeningEvent<TutorialHandTrackingTeleportPinchDownEvent>(OnTutorialHandTrackingTeleportPinchDownEvent);
            EventBus.StartListeningEvent<CommonComponent.ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChangedEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.FriendGraph.FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);

            EventBus.StartListeningEvent<VRMeeting.Events.SyncMenu.PDSSyncMenuIsOpenedEvent>(OnPDSSyncMenuIsOpenedEvent);

            EventBus.StartListeningEvent<VRMeeting.ObjectInteraction.ReleaseBasketballEvent>(OnReleaseBasketballEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<CheckToStartTutorialEvent>(OnCheckToStartTutorialEvent);
            EventBus.StopListeningEvent<ResetToStartTutorialEvent>(OnResetToStartTutorialEvent);
            EventBus.StopListeningEvent<VRMeeting.ViverseHomeUI.Events.GoToOtherOfficeEvent>(OnGoToOtherOfficeEvent);

            // Voice Over
            EventBus.StopListeningEvent<VoiceOverPlayedEvent>(OnVoiceOverPlayedEvent);

            // Event
            EventBus.StopListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenClose);
            EventBus.StopListeningEvent<SyncMenuOpenedEvent>(OnOpenedSyncMenu);
            EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
            EventBus.StopListeningEvent<PDSOpenLeftWedgeEvent>(OnOpenSyncMenuLeftWedge);
            EventBus.StopListeningEvent<PDSOpenRightWedgeEvent>(OnOpenSyncMenuRightWedge);
            EventBus.StopListeningEvent<PDSCloseLeftWedgeEvent>(OnCloseLeftWedge);
            EventBus.StopListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
            EventBus.StopListeningEvent<VRMeeting.Events.TeleportEvents.StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StopListeningEvent<VRMeeting.Events.TeleportEvents.StopTeleportingEvent>(OnStopTeleporting);
            EventBus.StopListeningEvent<VRMeeting.Events.TeleportEvents.StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<VRMeeting.Events.TeleportEvents.StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            EventBus.StopListeningEvent<TutorialCannotTeleportEvent>(OnCannotTeleport);

            EventBus.StopListeningEvent<EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StopListeningEvent<ExitDressingRoomEvent>(OnExitDressingRoomEvent);

            EventBus.StopListeningEvent<TutorialHandTrackingTeleportEvent>(OnTutorialHandTrackingTeleportEvent);
            EventBus.StopListeningEvent<VRMeeting.Tutorial.Event.TutorialChangeLanguageEvent>(OnTutorialChangeLanguageEvent);
            EventBus.StopListeningEvent<TutorialHandTrackingTeleportPinchDownEvent>(OnTutorialHandTrackingTeleportPinchDownEvent);
            EventBus.StopListeningEvent<CommonComponent.ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChangedEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.FriendGraph.FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);

            EventBus.StopListeningEvent<VRMeeting.Events.SyncMenu.PDSSyncMenuIsOpenedEvent>(OnPDSSyncMenuIsOpenedEvent);

            EventBus.StopListeningEvent<VRMeeting.ObjectInteraction.ReleaseBasketballEvent>(OnReleaseBasketballEvent);
        }

        /// <summary>
        /// Resets only while a guide is running. This re-enables the spiral stairs collider and
        /// destroys any open confirm dialog before the component goes away.
        /// </summary>
        void OnDestroy()
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnDestroy]");
            if (isSurvivalGuideStart)
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnDestroy]: reset tutorial");
                ResetTutorial();
            }
        }

        /// <summary>
        /// Before a guide starts, this calls CheckToStartTutorial every frame, so the guide begins
        /// on the first frame all blocking conditions clear. Once a guide has started, it drives
        /// the haptic pulse and holds the hint's rotation.
        /// </summary>
        void Update()
        {

            if (isSurvivalGuideStart)
            {
                // The pulse flag is saved into tempControllerPules when the skip dialog opens and
                // restored by OnResumeTutorial, which pauses and resumes this per-frame update.
                if (isControllerPules)
                {
                    UpdateHapticPulse();
                }

                //update hint rotation
                if (Hint != null && Hint.activeSelf)
                {
                    // Resets the local rotation every frame while the hint is shown. After
                    // ShowHint parents the hint to a step panel, this keeps it square to that
                    // panel.
                    Hint.transform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                CheckToStartTutorial();
            }

        }
        #endregion

        #region EventBus
        /// <summary>
        /// Runs the same start check that Update makes each frame, but on request.
        /// </summary>
        private void OnCheckToStartTutorialEvent(CheckToStartTutorialEvent theEvent)
        {
            CheckToStartTutorial();
        }

        /// <summary>
        /// Acts only in MyHome. It sets the two reset flags so the next CheckToStartTutorial
        /// teleports the player to ExitSpawnPos. Guide state is not reset here. Until
        /// OnStopTeleporting clears isPlayerTeleportingReset, CheckToStartTutorial does the reset
        /// teleport instead of its start checks.
        /// </summary>
        private void OnResetToStartTutorialEvent(ResetToStartTutorialEvent theEvent)
        {
            if (VRMeetingJoinRoomManager.CurrentRoomType != JoinRoomType.MyHome)
            {
                return;
            }

            Debug.LogWarning("[PersonalOfficeSurvivalGuideDevice]:[OnResetToStartTutorialEvent] User reset tutorial");

            isPlayerTeleportingReset = true;
            readyToTeleportToResetPosition = true;
        }

        /// <summary>
        /// Leaving for another office ends any running guide. Because ResetTutorial clears
        /// isSurvivalGuidePassed, the next check rebuilds it from saved data.
        /// </summary>
        private void OnGoToOtherOfficeEvent(VRMeeting.ViverseHomeUI.Events.GoToOtherOfficeEvent theEvent)
        {
            ResetTutorial();
        }

        /// <summary>
        /// Entering the dressing room ends the guide. CheckToStartTutorial also refuses to start
        /// while DressingRoomController reports the user is inside.
        /// </summary>
        private void OnEnterDressingRoomEvent(EnterDressingRoomEvent theEvent)
        {
            isPlayerInDressingRoom = true;
            ResetTutorial();
        }

        private void OnExitDressingRoomEvent(ExitDressingRoomEvent theEvent)
        {
            isPlayerInDressingRoom = false;
        }

        private void OnReleaseBasketballEvent(VRMeeting.ObjectInteraction.ReleaseBasketballEvent evt)
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnReleaseBasketballEvent]");

            // Any stored value other than "off", including none, counts as not yet shown. "off" is
            // written before the card is activated, so later releases skip it.
            string value = PlayerPrefs.GetString("ReleaseBasketball");
            if ((string.IsNullOrEmpty(value)) || (value != "off"))
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnReleaseBasketballEvent]: Show basketball card");

                PlayerPrefs.SetString("ReleaseBasketball", "off");
                TutorialBasketballCard.SetActive(true);
            }
        }
        #endregion

        #region Tutorial Fundation
        /// <summary>
        /// Decides from the two saved passed flags and the current device whether a guide is
        /// needed. If both are passed, the guide counts as passed. If neither is passed, the full
        /// guide is needed. If exactly one is passed, a second guide is wanted only when the device
        /// now in use is the uncovered type. In that case isControlTypeDifferent and
        /// tempChangeControlType are set; otherwise the guide counts as passed.
        /// </summary>
        private void CheckSurvivalGuidePassed()
        {
            if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed &&
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed)
            {
                isControlTypeDifferent = false;
                isSurvivalGuidePassed = true;
            }
            else if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed &&
                !VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed)
            {
                //None passed
                isControlTypeDifferent = false;
                isSurvivalGuidePassed = false;
            }
            else if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed)
            {
                // Example: the controller guide is saved as passed, the hand-tracking guide is
                // not, and a hand is detected. Then tempChangeControlType becomes HandTracking and
                // the guide is not passed. GetControllerType reports HandTracking whenever a hand
                // is detected, even if a controller is moving.
                if (GetControllerType() == ControllerType.HandTracking)
                {
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[CheckSurvivalGuidePassed] Controller type different for hand tracking");
                    tempChangeControlType = ControllerType.HandTracking;
                    isControlTypeDifferent = true;
                    isSurvivalGuidePassed = false;
                }
                else
                {
                    isControlTypeDifferent = false;
                    isSurvivalGuidePassed = true;
                }
            }
            else if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed)
            {
                // UnKnow, meaning no hands and no moving controller, is excluded, so the guide
                // counts as passed for this frame. CheckToStartTutorial repeats this check every
                // frame while idle, so a controller that starts moving later still triggers the
                // controller guide.
                if (GetControllerType() != ControllerType.HandTracking && GetControllerType() != ControllerType.UnKnow)
                {
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[InitSurvivalGuidePassed] Controller type different for controller");
                    tempChangeControlType = GetControllerType();
                    isControlTypeDifferent = true;
                    isSurvivalGuidePassed = false;
                }
                else
                {
                    isControlTypeDifferent = false;
                    isSurvivalGuidePassed = true;
                }
            }
        }

        /// <summary>
        /// Each guard below returns on its own. The guards cover: neither controller has a render
        /// model; a room type other than MyHome, MeetingRoom or CustomScene; the system input menu
        /// is open; the user is in the dressing room; the settings panel is open; a version check
        /// is running. Past the guards, either a pending reset teleport runs, or, when no guide is
        /// started or waiting, saved progress chooses between a delayed new-device prompt, an
        /// immediate full guide, or the what's-new card.
        /// </summary>
        void CheckToStartTutorial()
        {
            //Forbit start tutorial while controllers didn't attach 
            if ((CommonComponent.VRSystem.instance.LeftControllerManager.GetRenderModelType() == CommonComponent.VRControllerRenderModelType.NoDevice)
                && (CommonComponent.VRSystem.instance.RightControllerManager.GetRenderModelType() == CommonComponent.VRControllerRenderModelType.NoDevice))
            {
                return;
            }

            //Only open sruvival at user home / Meeting Room / Custom Scene
            if ((VRMeetingJoinRoomManager.CurrentRoomType != JoinRoomType.MyHome) &&
                (VRMeetingJoinRoomManager.CurrentRoomType != JoinRoomType.MeetingRoom) &&
                (VRMeetingJoinRoomManager.CurrentRoomType != JoinRoomType.CustomScene))
            {
                return;
            }

            //Forbit when system menu is open
            if (isSystemInputMenuOpen)
            {
                return;
            }

            if (DressingRoomController.IsUserInDressingRoom)
            {
                return;
            }

            //Forbit when setting panel is open
            if (isSettingPanelOpen)
            {
                return;
            }

            //Forbit when checking version
            if (VRMeetingVersionControlManager.instance.IsCheckingVersion)
            {
                return;
            }

            // While a reset teleport is pending or in flight, start checks are skipped entirely.
            // OnStopTeleporting clears this flag once a non-rotation teleport stops.
            if (isPlayerTeleportingReset)
            {
                if (readyToTeleportToResetPosition && !isSettingPanelOpen)
                {
                    // Cleared before the event is sent, so later frames that wait for the teleport
                    // to finish do not send it again.
                    readyToTeleportToResetPosition = false;
                    exitSpawnPos = GameObject.Find("ExitSpawnPos");
                    if (exitSpawnPos != null)
                    {
                        Vector3 position = exitSpawnPos.transform.position;
                        Vector3 eulerAngles = exitSpawnPos.transform.forward;
                        EventBus.TriggerEvent(new VRMeeting.Events.TeleportEvents.StartTeleportingEvent(position, eulerAngles, true, false, 0f));
                    }
                    else
                    {
                        Debug.LogWarning("[PersonalOfficeSurvivalGuideDevice]: Didn't find exitSpawnPos");
                        // Fallback when ExitSpawnPos is missing: it uses backupSpawnPos and
                        // Vector3.back and passes false as the third argument instead of true.
                        EventBus.TriggerEvent(new VRMeeting.Events.TeleportEvents.StartTeleportingEvent(backupSpawnPos, Vector3.back, false, false, 0f));
                    }
                }
            }
            else if (!isWaitingSurvivalGuideStart &&
                     !isSurvivalGuideStart)
            {
                CheckSurvivalGuidePassed();

                // A second-device guide does not start immediately. isWaitingSurvivalGuideStart
                // blocks this branch while DelayToCheckNewControllerTutorial waits 10 seconds and
                // re-checks the device.
                if (isControlTypeDifferent)
                {
                    isWaitingSurvivalGuideStart = true;
                    StartCoroutine(DelayToCheckNewControllerTutorial());
                }
                else if (!isSurvivalGuidePassed)
                {
                    // Set before the coroutine runs, so the next Update does not start a second
                    // guide. The device in use now picks the variant, and UnKnow gets the
                    // controller variant.
                    isSurvivalGuideStart = true;
                    if (GetControllerType() == ControllerType.HandTracking)
                    {
                        isStartHandTrackingTutorial = true;
                    }
                    else
                    {
                        isStartHandTrackingTutorial = false;
                    }
                    EventBus.TriggerEvent(new TutorialStartEvent());
                    StartCoroutine(DelayToStartTutorial());
                }
                else
                {
                    //Check to show what's new card
                    if (VRMeetingJoinRoomManager.CurrentRoomType == JoinRoomType.MyHome)
                    {
                        string key = "WhatsNewCard_Pet";
                        if (string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
                        {
                            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[CheckToStartTutorial]: Check to show what's new card");
                            PlayerPrefs.SetString(key, "off");
                            StartCoroutine(DelayToShowWhatsNewCardTutorial());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the pet card after one second through its TutorialCardController, passing
        /// OnConfirmPetCardCallBack, which hides the card again. If the card lacks that component,
        /// only an error is logged.
        /// </summary>
        IEnumerator DelayToShowWhatsNewCardTutorial()
        {
            yield return new WaitForSeconds(1f);

            if (TutorialPlayWithPetCard.GetComponent<VVH.Tutorial.TutorialCardController>())
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[DelayToShowWhatsNewCardTutorial]: Show pet card");
                TutorialPlayWithPetCard.GetComponent<VVH.Tutorial.TutorialCardController>().OpenCard(OnConfirmPetCardCallBack);
            }
            else
            {
                Debug.LogError("[PersonalOfficeSurvivalGuideDevice]:[DelayToShowWhatsNewCardTutorial]: Pet card TutorialCardController is null");
            }
        }

        void OnConfirmPetCardCallBack()
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnConfirmPetCardCallBack]");

            TutorialPlayWithPetCard.SetActive(false);
        }

        /// <summary>
        /// Waits 10 seconds, then re-reads the device. If the device still matches the wanted type,
        /// the guide starts with isControlTypeDifferent still set, so GoThroughMainStep first opens
        /// the new-device dialog. If the user switched away, the request is dropped and the guide
        /// counts as passed; with both start flags clear again, the next frame re-runs the
        /// saved-data check.
        /// </summary>
        private IEnumerator DelayToCheckNewControllerTutorial()
        {
            yield return new WaitForSeconds(10f);

            // Set first so Update stops polling CheckToStartTutorial during this decision. The
            // mismatch branches clear it again.
            isSurvivalGuideStart = true;
            if (tempChangeControlType == ControllerType.HandTracking)
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial] Need Hand Tracking Tutorial");
                if (GetControllerType() == ControllerType.HandTracking)
                {
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial] Go Hand Tracking Tutorial");
                    isStartHandTrackingTutorial = true;
                    EventBus.TriggerEvent(new TutorialStartEvent());
                    InitVoiceOver();
                    GoThroughMainStep();
                }
                else
                {
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial] Not in hand tracking, reset");
                    isControlTypeDifferent = false;
                    isSurvivalGuideStart = false;
                    isSurvivalGuidePassed = true;
                }
            }
            else
            if (tempChangeControlType != ControllerType.HandTracking && tempChangeControlType != ControllerType.UnKnow)
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial] Need Controller Tutorial");
                if (GetControllerType() != ControllerType.HandTracking && GetControllerType() != ControllerType.UnKnow)
                {
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial] Go Controller Tutorial");
                    isStartHandTrackingTutorial = false;
                    EventBus.TriggerEvent(new TutorialStartEvent());
                    InitVoiceOver();
                    GoThroughMainStep();
                }
                else
                {
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[DelayToCheckNewControllerTutorial] Not in controller mode, reset");
                    isControlTypeDifferent = false;
                    isSurvivalGuideStart = false;
                    isSurvivalGuidePassed = true;
                }
            }

            // Cleared on every path so CheckToStartTutorial can evaluate again whenever
            // isSurvivalGuideStart is false.
            isWaitingSurvivalGuideStart = false;
        }

        /// <summary>
        /// Prepares the voice-over, waits 0.1 seconds, then shows the first step.
        /// </summary>
        private IEnumerator DelayToStartTutorial()
        {
            InitVoiceOver();
            yield return new WaitForSeconds(0.1f);
            GoThroughMainStep();
        }

        /// <summary>
        /// Advances the guide by one step; it is also the Next button handler for every step except
        /// the last. With isControlTypeDifferent set, it only opens the new-device dialog.
        /// Otherwise it closes out the current step, moves to GetNextMainStep, applies that step's
        /// locks and side effects, shows and wires its panel, then starts voice, highlight and
        /// pulse.
        /// </summary>
        private void GoThroughMainStep()
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[GoThroughMainStep]");

            GameObject nextBtn;

            if (isControlTypeDifferent)
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[GoThroughMainStep] Controller type different");

                // If the device changed again after the delayed check, the dialog is not shown and
                // the guide counts as passed. Controller types must match exactly: wanting
                // Thumbstick while Trackpad is now reported also drops it.
                if (tempChangeControlType != GetControllerType())
                {
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[GoThroughMainStep]  Need different control type tutorial, but now the type doesn't different ");
                    isControlTypeDifferent = false;
                    isSurvivalGuidePassed = true;
                    return;
                }

                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[GoThroughMainStep]: Open controller type different dialogue");
                string title = "STRING_Viverse_Tutorial_NewTutorial_Title";
                string content = "STRING_Viverse_Tutorial_NewTutorial_Content";
                string confirm = "STRING_BtnHint_Start";
                string cancel = "STRING_Viverse_Tutorial_Btn_SkipTutorial";
                // The confirm callback destroys the dialog, picks the variant from the device in
                // use at that moment, and calls this method again. isControlTypeDifferent has been
                // cleared below by then, so that call advances normally from GuideStep.None in
                // simple mode. Cancel goes to OnCancelDifferentTypeTutorial.
                SetOpenConfirmDialogue(title, content, confirm, cancel,
                    delegate
                    {
                        VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref tutorialConfirmDialogueController);
                        if (GetControllerType() == ControllerType.HandTracking)
                        {
                            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[GoThroughMainStep]: Contrlooer type different confirm: Go hand tracking tutorial");
                            isStartHandTrackingTutorial = true;
                        }
                        else
                        {
                            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[GoThroughMainStep]: Contrlooer type different confirm: Go controller tutorial");
                            isStartHandTrackingTutorial = false;
                        }
                        GoThroughMainStep();
                    },
                    OnCancelDifferentTypeTutorial);
                // Cleared and simple mode set right after the dialog opens, so the confirm
                // callback's call advances steps instead of reopening the dialog.
                isControlTypeDifferent = false;
                isSimpleTutorialMode = true;
                return;
            }
            else
            {
                //Send telemetry before click next btn
                SendTelemetryOut("Next");

                // Telemetry out above is sent while currentGuideStep still names the step being
                // left. The old panel's Next button is disabled before voice, pulse and hint for
                // that step are stopped.
                nextBtn = GetMainStepNextBtn();
                if (nextBtn != null)
                {
                    nextBtn.GetComponent<InteractButton>().SetBtnEnable(false);
                }
                StopVoiceOver();
                StopControllerPulse();

                Hint.SetActive(false);

                // From here on, currentGuideStep names the new step, which telemetry in, voice,
                // highlight and pulse all read.
                currentGuideStep = GetNextMainStep();
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[GoThroughMainStep] " + currentGuideStep);

                // The old panel is hidden but kept as preStepUI, so ShowMainStepUI can position
                // the new panel relative to it.
                preStepUI = currentMainStepUI;
                if (currentMainStepUI != null)
                {
                    currentMainStepUI.SetActive(false);
                }
                currentMainStepUI = GetMainStepUIPrefab();
                // The first step of the full guide locks the sync menu and teleport/turn, disables
                // the spiral stairs collider, and closes the sync menu. SyncButton lifts the menu
                // lock, the teleport steps lift the movement lock, and ResetTutorial lifts both
                // and restores the collider.
                if (currentGuideStep == GuideStep.TutorialPersonalOffice)
                {
                    lockSyncMenu = true;
                    lockTeleportTurn = true;
                    SetActiveTeleportStairs(false);
                    EventBus.TriggerEvent(new VRMeeting.Events.SyncMenu.PDSCloseSyncMenuEvent());
                }
                else if (currentGuideStep == GuideStep.TutorialSyncButton)
                {
                    lockSyncMenu = false;
                }
                else if (currentGuideStep == GuideStep.TutorialAddressBook ||
                         currentGuideStep == GuideStep.TutorialCloseSyncMenu)
                {
                    // If the menu was closed before these steps were reached, a hint asks the user
                    // to reopen it.
                    if (!isViverseMenuEnable)
                    {
                        ShowHintForOpenViverseMenu();
                    }
                }
                else if (currentGuideStep == GuideStep.TutorialHandtrackingTeleportStart ||
                         currentGuideStep == GuideStep.TutorialTeleport ||
                         currentGuideStep == GuideStep.TutorialTurn)
                {
                    // Teleport and turn are unlocked from the teleport steps onward. In the
                    // hand-tracking variant, the Turn step also shows the rotation gesture.
                    lockTeleportTurn = false;
                    if (isStartHandTrackingTutorial)
                    {
                        if (currentGuideStep == GuideStep.TutorialTurn)
                        {
                            EventBus.TriggerEvent(new TutorialHandTrackingShowRotationEvent());
                        }
                    }
                }
                else if (currentGuideStep == GuideStep.TutorialCongratulationEnd)
                {
                    // Completion is saved on entering the final step, before its button is
                    // pressed, so leaving at this point still counts the variant as passed.
                    SaveTutorial();
                }

                //Send telemetry after set current stige to new key
                SendTelemetryIn();

                if (currentMainStepUI != null)
                {
                    ShowMainStepUI();

                    //Setup skip btn
                    GameObject skipBtn = GetMainStepSkipBtn();
                    if (skipBtn != null)
                    {
                        // Listeners are cleared before adding because the same panels are reused
                        // after a reset. UnityEvent.AddListener stacks handlers, so without this
                        // one press could run GoThroughMainStep more than once.
                        skipBtn.GetComponent<InteractButton>().OnPressedEvent.RemoveAllListeners();
                        skipBtn.GetComponent<InteractButton>().OnPressedEvent.AddListener(OnClickSkipTutorialBtn);
                    }

                    //Setup next btn
                    nextBtn = GetMainStepNextBtn();
                    if (nextBtn != null)
                    {
                        nextBtn.GetComponent<InteractButton>().SetBtnEnable(false);
                        nextBtn.GetComponent<InteractButton>().OnPressedEvent.RemoveAllListeners();
                        if (currentGuideStep == GuideStep.TutorialCongratulationEnd)
                        {
                            nextBtn.GetComponent<InteractButton>().OnPressedEvent.AddListener(OnEndTutorial);
                        }
                        else
                        {
                            nextBtn.GetComponent<InteractButton>().OnPressedEvent.AddListener(GoThroughMainStep);
                        }

                        // Only these steps can be advanced by pressing Next right away. The others
                        // keep Next disabled until their action happens: opening the menu finishes
                        // SyncButton, closing it finishes CloseSyncMenu, and EnableNextStep
                        // enables Next after a teleport or a turn.
                        if (currentGuideStep == GuideStep.TutorialPersonalOffice ||
                            currentGuideStep == GuideStep.TutorialSyncMenu ||
                            currentGuideStep == GuideStep.TutorialAddressBook ||
                            currentGuideStep == GuideStep.TutorialCongratulationEnd)
                        {
                            nextBtn.GetComponent<InteractButton>().SetBtnEnable(true);
                        }
                    }
                }

                // These run after the step and panel are set, so they use the new step. Highlight
                // and pulse do nothing while a hand is detected.
                PlayMainStepVoice();
                SetControllerHightLight();
                SetControllerPluse();
            }
        }

        /// <summary>
        /// Successor table for the steps. Simple mode changes the start and skips SyncMenu and
        /// AddressBook, and AddressBook appears only when AddressBookUtils.IsSupportFriendGraph is
        /// true. Example, full mode without friend graph: None, PersonalOffice, SyncButton,
        /// SyncMenu, CloseSyncMenu, Teleport, Turn, CongratulationEnd. CongratulationEnd and any
        /// unlisted step map to None.
        /// </summary>
        GuideStep GetNextMainStep()
        {
            switch (currentGuideStep)
            {
                case GuideStep.None:
                    if (isSimpleTutorialMode)
                    {
                        return GuideStep.TutorialSyncButton;
                    }
                    else
                    {
                        return GuideStep.TutorialPersonalOffice;
                    }
                case GuideStep.TutorialPersonalOffice:
                    return GuideStep.TutorialSyncButton;
                case GuideStep.TutorialSyncButton:
                    if (isSimpleTutorialMode)
                    {
                        return GuideStep.TutorialCloseSyncMenu;
                    }
                    else
                    {
                        return GuideStep.TutorialSyncMenu;
                    }
                case GuideStep.TutorialSyncMenu:
                    if (AddressBookUtils.IsSupportFriendGraph)
                    {
                        return GuideStep.TutorialAddressBook;
                    }
                    else
                    {
                        return GuideStep.TutorialCloseSyncMenu;
                    }
                case GuideStep.TutorialAddressBook:
                    return GuideStep.TutorialCloseSyncMenu;
                case GuideStep.TutorialCloseSyncMenu:
                    return GuideStep.TutorialTeleport;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    return GuideStep.TutorialTeleport;
                case GuideStep.TutorialTeleport:
                    return GuideStep.TutorialTurn;
                case GuideStep.TutorialTurn:
                    return GuideStep.TutorialCongratulationEnd;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    return GuideStep.TutorialCongratulationEnd;
            }

            return GuideStep.None;
        }

        /// <summary>
        /// Forgets the remembered highlight, clears all highlights, then chooses one button by
        /// step: the application menu for opening or closing the sync menu, the touch pad for
        /// teleport and turn, and the trigger otherwise. Nothing is highlighted while a hand is
        /// detected.
        /// </summary>
        void SetControllerHightLight()
        {
            tempHighLightButtonId = CommonComponent.ButtonId.NOT_IMPLEMENTED_BUTTON;
            HideAllControllerButtonsHighlight();
            if (GetControllerType() == ControllerType.HandTracking)
            {
                return;
            }

            if (currentGuideStep == GuideStep.TutorialSyncButton ||
                currentGuideStep == GuideStep.TutorialCloseSyncMenu)
            {
                ShowControllerButtonHighlight(CommonComponent.ButtonId.APPLICATION_MENU);
            }
            else if (currentGuideStep == GuideStep.TutorialTurn ||
                     currentGuideStep == GuideStep.TutorialTeleport)
            {
                ShowControllerButtonHighlight(CommonComponent.ButtonId.TOUCH_PAD);
            }
            else
            {
                ShowControllerButtonHighlight(CommonComponent.ButtonId.TRIGGER);
            }
        }

        /// <summary>
        /// Pulses the controller on every step except CongratulationEnd, and never while a hand is
        /// detected.
        /// </summary>
        void SetControllerPluse()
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
        /// Called when the user has just done a step's action. It enables Next, switches the
        /// highlight to the trigger and pulses. The tempGuideStep guard makes repeated calls within
        /// the same step do nothing; ResetTutorial sets the guard back to None.
        /// </summary>
        void EnableNextStep()
        {
            if (tempGuideStep == currentGuideStep)
            {
                return;
            }

            tempGuideStep = currentGuideStep;

            GameObject nextBtn = GetMainStepNextBtn();
            if (nextBtn != null)
            {
                nextBtn.GetComponent<InteractButton>().SetBtnEnable(true);
            }
            ShowControllerButtonHighlight(CommonComponent.ButtonId.TRIGGER);
            StartControllerPulse();
        }

        /// <summary>
        /// Order matters here. Telemetry is sent while the step is still set, SaveTutorial records
        /// the running variant as passed, and ResetTutorial then clears isSurvivalGuidePassed, so
        /// it is set again afterwards. Only the running variant is saved: skipping the controller
        /// guide before the hand-tracking guide has passed still lets a later check offer hand
        /// tracking if hands are in use.
        /// </summary>
        private void OnSkipTutorial()
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnSkipTutorial]");
            SendTelemetryOut("Skip");
            SaveTutorial();
            ResetTutorial();
            isSurvivalGuidePassed = true;
            EventBus.TriggerEvent(new TutorialSkipEvent());
            CommonComponent.SocialManager.instance.AssignAppSpecialOfferAfterTutorial();
        }

        /// <summary>
        /// Declining the new-device dialog marks both variants as passed and saves them, so
        /// CheckSurvivalGuidePassed takes its both-passed branch on later checks.
        /// </summary>
        private void OnCancelDifferentTypeTutorial()
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnCancelDifferentTypeTutorial]");
            ResetTutorial();
            isSurvivalGuidePassed = true;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed = true;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            EventBus.TriggerEvent(new TutorialSkipEvent());
        }

        /// <summary>
        /// Handler for the final Next button. Completion was already saved when CongratulationEnd
        /// began, so after this reset the next check finds the variant passed in saved data.
        /// </summary>
        private void OnEndTutorial()
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnEndTutorial]");
            ResetTutorial();
            EventBus.TriggerEvent(new TutorialDoneEvent());
            CommonComponent.SocialManager.instance.AssignAppSpecialOfferAfterTutorial();
        }

        /// <summary>
        /// Returns to idle: clears start, wait, lock, teleport, variant and mode flags, steps and
        /// panel references; restores the panel height and highlight id; stops voice and pulse;
        /// clears highlights; destroys an open confirm dialog; and re-enables the stairs collider.
        /// It then moves TutorialTools and TutorialWindows back beside TutorialPersonalOffice and
        /// hides every panel and the hint. Callers that want the guide to count as passed set
        /// isSurvivalGuidePassed after calling this.
        /// </summary>
        void ResetTutorial()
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
            isSimpleTutorialMode = false;

            currentGuideStep = GuideStep.None;
            tempGuideStep = GuideStep.None;

            currentMainStepUI = null;
            preStepUI = null;

            tutorualPanelHeight = tutorualPanelInitHeight;

            tempHighLightButtonId = CommonComponent.ButtonId.NOT_IMPLEMENTED_BUTTON;

            StopVoiceOver();
            StopControllerPulse();
            HideAllControllerButtonsHighlight();
            if (tutorialConfirmDialogueController != null)
            {
                VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref tutorialConfirmDialogueController);
            }
            SetActiveTeleportStairs(true);

            TutorialTools.transform.SetParent(TutorialPersonalOffice.transform.parent);
            TutorialWindows.transform.SetParent(TutorialPersonalOffice.transform.parent);

            TutorialPersonalOffice.SetActive(false);
            TutorialSyncButton.SetActive(false);
            TutorialSyncMenu.SetActive(false);
            TutorialAddressBook.SetActive(false);
            TutorialCloseSyncMenu.SetActive(false);
            TutorialHandTrackingTeleportStart.SetActive(false);
            TutorialTurn.SetActive(false);
            TutorialTeleport.SetActive(false);
            TutorialHandTrackingTeleportEnd.SetActive(false);
            TutorialTools.SetActive(false);
            TutorialWindows.SetActive(false);
            TutorialCongratulationEnd.SetActive(false);
            Hint.SetActive(false);
        }

        /// <summary>
        /// Marks only the variant that ran as passed, chosen by isStartHandTrackingTutorial, and
        /// saves to the server. It also sets isSurvivalGuidePassed, so step handlers ignore events
        /// from this point on.
        /// </summary>
        void SaveTutorial()
        {
            isSurvivalGuidePassed = true;
            if (isStartHandTrackingTutorial)
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[SaveTutorial] Hand tracking tutorial passed");
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed = true;
            }
            else
            {
                Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[SaveTutorial] Controller tutorial passed");
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = true;
            }
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
        }

        #region Skip Button
        /// <summary>
        /// Pauses instead of skipping at once. It hides the panel, voice, hint and highlights,
        /// saves the pulse flag in tempControllerPules, and opens a skip/resume dialog. While that
        /// dialog exists, every step handler ignores events.
        /// </summary>
        private void OnClickSkipTutorialBtn()
        {
            StopVoiceOver();

            if (currentMainStepUI != null)
            {
                currentMainStepUI.SetActive(false);
            }

            string title = "STRING_Viverse_Tutorial_SkipTutorial_Title";
            string content = "STRING_Viverse_Tutorial_SkipTutorial_Content";
            string confirm = "STRING_MessageMenu_Btn_Skip";
            string cancel = "STRING_MessageMenu_Btn_Resume";
            SetOpenConfirmDialogue(title, content, confirm, cancel, OnSkipTutorial, OnResumeTutorial);

            tempControllerPules = isControllerPules;
            StopControllerPulse();
            Hint.SetActive(false);
            HideAllControllerButtonsHighlight();
        }

        /// <summary>
        /// Undoes the pause: destroys the dialog, re-shows and repositions the panel, and replays
        /// the step voice, which is Tutorial_Next for a finished teleport or turn. It also restores
        /// the pulse flag and re-highlights the last button, if one was remembered.
        /// </summary>
        void OnResumeTutorial()
        {
            StopVoiceOver();

            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref tutorialConfirmDialogueController);

            if (currentMainStepUI != null)
            {
                ShowMainStepUI();
            }

            PlayMainStepVoice();

            isControllerPules = tempControllerPules;

            if (tempHighLightButtonId != CommonComponent.ButtonId.NOT_IMPLEMENTED_BUTTON)
            {
                ShowControllerButtonHighlight(tempHighLightButtonId);
            }
        }
        #endregion

        private void OnVoiceOverPlayedEvent(VoiceOverPlayedEvent theEvent)
        {

        }

        private void OnSettingPanelOpenClose(SettingPanelOpenCloseEvent theEvent)
        {
            isSettingPanelOpen = theEvent.isOpen;
        }

        /// <summary>
        /// Opening the sync menu is what finishes the SyncButton step. The passed and dialog guards
        /// come after the menu flag is updated, so the flag stays correct whatever the guide state.
        /// </summary>
        private void OnOpenedSyncMenu(SyncMenuOpenedEvent theEvent)
        {
            isViverseMenuEnable = true;

            if (isSurvivalGuidePassed)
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
                // Advances to SyncMenu, or to CloseSyncMenu in simple mode. The trigger highlight
                // is added after GoThroughMainStep has set the new step's own highlight.
                GoThroughMainStep();
                ShowControllerButtonHighlight(CommonComponent.ButtonId.TRIGGER);
            }
            else if (currentGuideStep == GuideStep.TutorialSyncMenu)
            {
                // Reopening the menu during SyncMenu, for example after the reopen hint, stops the
                // pulse and swaps the highlight to the trigger.
                StopControllerPulse();
                HideAllControllerButtonsHighlight();
                ShowControllerButtonHighlight(CommonComponent.ButtonId.TRIGGER);
            }
        }

        private void OnCloseSyncMenu(PDSSyncMenuIsClosedEvent theEvent)
        {
            isViverseMenuEnable = false;

            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // Closing the menu too early during SyncMenu or AddressBook shows the reopen hint and
            // highlights the application menu button. Closing it during CloseSyncMenu finishes
            // that step and moves on to Teleport.
            if (currentGuideStep == GuideStep.TutorialSyncMenu ||
                currentGuideStep == GuideStep.TutorialAddressBook)
            {
                ShowHintForOpenViverseMenu();
                ShowControllerButtonHighlight(CommonComponent.ButtonId.APPLICATION_MENU);
            }
            else if (currentGuideStep == GuideStep.TutorialCloseSyncMenu)
            {
                GoThroughMainStep();
            }
        }

        private void OnOpenSyncMenuLeftWedge(PDSOpenLeftWedgeEvent theEvent)
        {

            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }
        }

        private void OnOpenSyncMenuRightWedge(PDSOpenRightWedgeEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }
        }

        private void OnCloseLeftWedge(PDSCloseLeftWedgeEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // Closing a menu wedge during SyncMenu makes the step panel visible again.
            if (currentGuideStep == GuideStep.TutorialSyncMenu)
            {
                currentMainStepUI.SetActive(true);
            }
        }

        private void OnCloseRightWedge(PDSCloseRightWedgeEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            if (currentGuideStep == GuideStep.TutorialSyncMenu)
            {
                currentMainStepUI.SetActive(true);
            }
        }

        private void OnTutorialHandTrackingTeleportEvent(TutorialHandTrackingTeleportEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // Enabling hand-tracking teleport at the start step advances the guide, and eps hides
            // the rotation gesture 0.1 seconds later. Disabling it at the end step marks teleport
            // as done and advances.
            if (currentGuideStep == GuideStep.TutorialHandtrackingTeleportStart &&
                theEvent.isEnable == true)
            {
                GoThroughMainStep();
                StartCoroutine(eps());
                return;
            }
            else if (currentGuideStep == GuideStep.TutorialHandtrackingTeleportEnd &&
                    theEvent.isEnable == false)
            {
                isTeleportDone = true;
                GoThroughMainStep();
            }
        }

        /// <summary>
        /// Static, so it uses no instance state. It waits 0.1 seconds, then raises the event that
        /// hides the hand-tracking rotation gesture.
        /// </summary>
        static IEnumerator eps()
        {
            yield return new WaitForSeconds(0.1f);
            EventBus.TriggerEvent<VRMeeting.Tutorial.Event.TutorialHandTrackingHideRotationEvent>(new TutorialHandTrackingHideRotationEvent());
        }

        private void OnTutorialHandTrackingTeleportPinchDownEvent(TutorialHandTrackingTeleportPinchDownEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // A teleport pinch during the Teleport step hides any hint, such as the "can't reach"
            // hint from OnCannotTeleport.
            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                Hint.SetActive(false);
            }
        }

        private void OnTutorialChangeLanguageEvent(TutorialChangeLanguageEvent theEvent)
        {
            // Re-translates the visible hint from tempHintKey, then tells any active adding-friend
            // hint to refresh its language.
            if ((null != Hint) && (Hint.activeSelf))
            {
                Hint.transform.Find("hint/Text (TMP)").GetComponent<TextMeshProUGUI>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(tempHintKey);
            }

            if ((null != TutorialAddingFriendControllerHint) && (TutorialAddingFriendControllerHint.activeInHierarchy))
            {
                TutorialAddingFriendControllerHint.GetComponent<TutorialAddingFriendHint>().ChangeLanguage();
            }

            if ((null != TutorialAddingFriendHandGestureHint) && (TutorialAddingFriendHandGestureHint.activeInHierarchy))
            {
                TutorialAddingFriendHandGestureHint.GetComponent<TutorialAddingFriendHint>().ChangeLanguage();
            }
        }

        private void OnControllerManagerInputFocusChangedEvent(CommonComponent.ControllerManagerInputFocusChangedEvent theEvent)
        {
            Debug.Log("[PersonalOfficeSurvivalGuideDevice]:[OnControllerManagerInputFocusChangedEvent]: " + theEvent.inFocus);
            // Losing input focus counts as the system menu being open, which blocks
            // CheckToStartTutorial from starting a guide.
            isSystemInputMenuOpen = !theEvent.inFocus;
        }

        private void OnFriendGraphReceivedFriendRequestChanged(VRMeeting.Events.FriendGraph.FriendGraphReceivedFriendRequestChanged theEvent)
        {
            // Acts only when there is at least one new request and both first-time flags in saved
            // data are still set. The hand-gesture hint wins when hand tracking is detected;
            // otherwise the controller hint is used. The chosen hint is moved in front of the
            // player, with hand-tracking layout in that variant.
            if (theEvent != null && theEvent.newRequests != null && theEvent.newRequests.Count > 0 &&
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeLaunchFriendList &&
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeShowAddingFriendTip)
            {
                //Enable and move the adding friend hint in front of player
                if ((null != TutorialAddingFriendHandGestureHint) && (CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking))
                {
                    TutorialAddingFriendHandGestureHint.SetActive(true);
                    TutorialViverseHomePanelController controller = TutorialAddingFriendHandGestureHint.GetComponent<TutorialViverseHomePanelController>();
                    if (controller != null)
                    {
                        controller.MoveInFrontOfPlayerWithRotation(null);
                        if (isStartHandTrackingTutorial)
                        {
                            controller.SetupHandTrackingUI();
                        }
                    }
                }
                else if (null != TutorialAddingFriendControllerHint)
                {
                    TutorialAddingFriendControllerHint.SetActive(true);
                    TutorialViverseHomePanelController controller = TutorialAddingFriendControllerHint.GetComponent<TutorialViverseHomePanelController>();
                    if (controller != null)
                    {
                        controller.MoveInFrontOfPlayerWithRotation(null);
                        if (isStartHandTrackingTutorial)
                        {
                            controller.SetupHandTrackingUI();
                        }
                    }
                }
            }
        }

        private void OnPDSSyncMenuIsOpenedEvent(PDSSyncMenuIsOpenedEvent theEvent)
        {
            //Close tutorial hint if the SyncMenu is opened.
            if ((null != TutorialAddingFriendHandGestureHint) && (TutorialAddingFriendHandGestureHint.activeInHierarchy))
            {
                TutorialAddingFriendHandGestureHint.GetComponent<TutorialAddingFriendHint>().OnOKButtonPress();
            }

            if ((null != TutorialAddingFriendControllerHint) && (TutorialAddingFriendControllerHint.activeInHierarchy))
            {
                TutorialAddingFriendControllerHint.GetComponent<TutorialAddingFriendHint>().OnOKButtonPress();
            }
        }

        private void OnStartTeleporting(VRMeeting.Events.TeleportEvents.StartTeleportingEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // During Turn, the first rotation start finishes the step: isTurnDone latches it, Next
            // is enabled, and Tutorial_Next plays. During Teleport, a non-rotation start only arms
            // bTeleporting; OnStopTeleporting finishes the step.
            if (currentGuideStep == GuideStep.TutorialTurn &&
                theEvent.isRotation == true &&
                isTurnDone == false)
            {
                isTurnDone = true;
                EnableNextStep();
                PlayVoiceOver("Tutorial_Next");
            }
            else if (currentGuideStep == GuideStep.TutorialTeleport &&
                theEvent.isRotation == false)
            {
                bTeleporting = true;
            }
        }

        private void OnStopTeleporting(VRMeeting.Events.TeleportEvents.StopTeleportingEvent theEvent)
        {
            // Checked before the passed guard, so the reset teleport finishes even after the guide
            // is done; a rotation stop does not count. Clearing the flag lets CheckToStartTutorial
            // resume its normal checks.
            if (isPlayerTeleportingReset &&
                theEvent.isRotation == false)
            {
                isPlayerTeleportingReset = false;
                return;
            }

            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // A teleport stop finishes the Teleport step only after an armed start and only once.
            // The panel hidden while aiming is shown again, Next is enabled, and Tutorial_Next
            // plays.
            if (currentGuideStep == GuideStep.TutorialTeleport &&
                bTeleporting == true &&
                isTeleportDone == false)
            {
                isTeleportDone = true;
                bTeleporting = false;
                if (currentMainStepUI != null)
                {
                    currentMainStepUI.SetActive(true);
                }
                EnableNextStep();
                PlayVoiceOver("Tutorial_Next");
            }
        }

        private void OnStartSearchingTeleportingPoint(VRMeeting.Events.TeleportEvents.StartSearchingTeleportingPointEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // In the hand-tracking variant, aiming only hides the hint, and the panel stays
            // visible.
            if (isStartHandTrackingTutorial)
            {
                if (Hint.activeSelf)
                {
                    Hint.SetActive(false);
                }
                return;
            }

            // With controllers, the Teleport panel and hint are hidden while a target is being
            // searched. OnStopSearchingTeleportingPoint brings the panel back.
            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                if (currentMainStepUI != null)
                {
                    currentMainStepUI.SetActive(false);
                }

                Debug.Log("[PersonalOfficeSurvivalGuideDevice]::OnStartSearchingTeleportingPoint : GetControllerType() != ControllerType.HandTracking");
                Hint.SetActive(false);
            }
        }

        private void OnStopSearchingTeleportingPoint(VRMeeting.Events.TeleportEvents.StopSearchingTeleportingPointEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            if (isStartHandTrackingTutorial)
            {
                if (Hint.activeSelf)
                {
                    Hint.SetActive(false);
                }

                return;
            }

            // Re-shows the Teleport panel after aiming ends and repositions it in front of the
            // player.
            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                ShowMainStepUI();
            }
        }

        private void OnCannotTeleport(TutorialCannotTeleportEvent theEvent)
        {
            if (isSurvivalGuidePassed)
            {
                return;
            }

            if (tutorialConfirmDialogueController != null)
            {
                return;
            }

            // A failed teleport during the Teleport step shows the "can't reach" hint.
            if (currentGuideStep == GuideStep.TutorialTeleport)
            {
                ShowHint("STRING_Tutorial_SurvivalGuide_PersonalOffice_Hint_CantReach");
            }
        }

        /// <summary>
        /// Expects currentMainStepUI to be non-null. It activates the panel and, if the panel has a
        /// TutorialViverseHomePanelController, places it in front of the player: relative to the
        /// previous panel's transform when there is one, otherwise with no reference. In the
        /// hand-tracking variant it also applies the hand-tracking layout.
        /// </summary>
        void ShowMainStepUI()
        {
            currentMainStepUI.SetActive(true);
            TutorialViverseHomePanelController controller = currentMainStepUI.GetComponent<TutorialViverseHomePanelController>();
            if (controller != null)
            {
                if (preStepUI == null)
                {
                    controller.MoveInFrontOfPlayerWithRotation(null);
                }
                else
                {
                    controller.MoveInFrontOfPlayerWithRotation(preStepUI.transform);
                }
            }
            if (controller != null)
            {
                if (isStartHandTrackingTutorial)
                {
                    controller.SetupHandTrackingUI();
                }
            }
        }

        /// <summary>
        /// Localizes the key into the hint text, keeps the key for language changes, and places the
        /// hint from the head position lowered by 0.5 plus MenuUtil's front offset for 1.2.
        /// Example: a head at (0, 1.6, 0) gives a base of (0, 1.1, 0) before the offset is added.
        /// The hint then faces the headset with only its yaw kept.
        /// </summary>
        private void ShowHint(string sKey)
        {
            tempHintKey = sKey;
            Hint.transform.Find("hint/Text (TMP)").GetComponent<TextMeshProUGUI>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(sKey);
            Hint.SetActive(true);
            Vector3 offset = MenuUtil.GetPlayerFrontRelativePosition(1.2f);
            Vector3 targetPos = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            targetPos.y -= 0.5f;
            targetPos += offset;
            CameraRigTracker cameraRigTracker = Hint.GetComponent<CameraRigTracker>();
            // The tracker is added on the first use and reused after that.
            if (cameraRigTracker == null)
            {
                cameraRigTracker = Hint.AddComponent<CameraRigTracker>();
            }
            cameraRigTracker.enabled = true;
            cameraRigTracker.SetTargetTransform(Hint.transform);
            cameraRigTracker.SetWorldPosition(targetPos);

            MenuUtil.FaceHmd(Hint.transform, Vector3.up);
            Hint.transform.eulerAngles = new Vector3(0, Hint.transform.eulerAngles.y, 0);

            // When a step panel exists, the world placement above is replaced. The tracker is
            // disabled and the hint is attached to the panel at local offset (0, -0.375, 0) with
            // zero world rotation; Update then holds its local rotation at identity.
            if (currentMainStepUI != null)
            {
                cameraRigTracker.enabled = false;
                Hint.transform.SetParent(currentMainStepUI.transform);
                Hint.transform.localPosition = new Vector3(0f, -0.375f, 0f);
                Hint.transform.eulerAngles = Vector3.zero;
            }
        }

        /// <summary>
        /// Chooses the voice key for the current step. SyncButton and CloseSyncMenu vary by
        /// variant. Teleport and Turn vary by variant and controller type, and switch to
        /// Tutorial_Next once done. A controller type that matches none of the branches gets no
        /// key.
        /// </summary>
        void PlayMainStepVoice()
        {
            string keyString = "";

            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    keyString = "Tutorial_Welcome";
                    break;
                case GuideStep.TutorialSyncButton:
                    if (isStartHandTrackingTutorial)
                    {
                        keyString = "Tutorial_OpenMenu_HandTracking";
                    }
                    else
                    {
                        keyString = "Tutorial_OpenMenu_Controller";
                    }
                    break;
                case GuideStep.TutorialSyncMenu:
                    keyString = "Tutorial_Menu";
                    break;
                case GuideStep.TutorialAddressBook:
                    keyString = "Tutorial_Friend";
                    break;
                case GuideStep.TutorialCloseSyncMenu:
                    if (isStartHandTrackingTutorial)
                    {
                        keyString = "Tutorial_CloseMenu_HandTracking";
                    }
                    else
                    {
                        keyString = "Tutorial_CloseMenu_Controller";
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    keyString = "";
                    break;
                case GuideStep.TutorialTeleport:
                    if (isTeleportDone)
                    {
                        keyString = "Tutorial_Next";
                    }
                    else if (isStartHandTrackingTutorial)
                    {
                        keyString = "Tutorial_Teleport_HandTracking";
                    }
                    else if (GetControllerType() == ControllerType.Thumbstick)
                    {
                        keyString = "Tutorial_Teleport_ThumbStick";
                    }
                    else if (GetControllerType() == ControllerType.Trackpad)
                    {
                        keyString = "Tutorial_Teleport_TrackPad";
                    }
                    else if (GetControllerType() == ControllerType.PAC)
                    {
                        keyString = "Tutorial_Teleport_PAC";
                    }
                    break;
                case GuideStep.TutorialTurn:
                    if (isTurnDone == true)
                    {
                        keyString = "Tutorial_Next";
                    }
                    else if (isStartHandTrackingTutorial)
                    {
                        keyString = "Tutorial_Turn_HandTracking";
                    }
                    else if (GetControllerType() == ControllerType.Thumbstick)
                    {
                        keyString = "Tutorial_Turn_ThumbStick";
                    }
                    else if (GetControllerType() == ControllerType.Trackpad)
                    {
                        keyString = "Tutorial_Turn_TrackPad";
                    }
                    else if (GetControllerType() == ControllerType.PAC)
                    {
                        keyString = "Tutorial_Turn_PAC";
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    keyString = "";
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    keyString = "Tutorial_Congratulation";
                    break;
            }
            PlayVoiceOver(keyString);
        }

        /// <summary>
        /// Hand detection takes priority; after that, a moving controller is classified by the
        /// dominant hand's render model. Example: hands not detected, right controller moving,
        /// right hand dominant, model OculusQuest gives Thumbstick. A Vive or FocusFinch model
        /// gives Trackpad, and Phone gives PAC. No detected hand and no moving controller, or an
        /// unlisted model, gives UnKnow.
        /// </summary>
        ControllerType GetControllerType()
        {
            if (CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected ||
                CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected)
            {
                return ControllerType.HandTracking;
            }
            else if (VRMeetingUserActivityDetector.instance.IsLeftControllerMoving ||
                     VRMeetingUserActivityDetector.instance.IsRightControllerMoving)
            {
                CommonComponent.VRControllerRenderModelType dominantHandType = CommonComponent.VRSystem.instance.RightControllerManager.isDominantHand ? CommonComponent.VRSystem.instance.RightControllerManager.GetRenderModelType() :
                                                                                CommonComponent.VRSystem.instance.LeftControllerManager.GetRenderModelType();
                switch (dominantHandType)
                {
                    case CommonComponent.VRControllerRenderModelType.Vive:
                    case CommonComponent.VRControllerRenderModelType.FocusFinch:
                        //Wand with trackpad
                        return ControllerType.Trackpad;
                    case CommonComponent.VRControllerRenderModelType.Horus:
                    case CommonComponent.VRControllerRenderModelType.Focus:
                    case CommonComponent.VRControllerRenderModelType.Oculus:
                    case CommonComponent.VRControllerRenderModelType.OculusQuest:
                    case CommonComponent.VRControllerRenderModelType.Index:
                        //Controller with thumbstick
                        return ControllerType.Thumbstick;
                    case CommonComponent.VRControllerRenderModelType.Phone:
                        return ControllerType.PAC;
                    default:
                        return ControllerType.UnKnow;
                }
            }

            return ControllerType.UnKnow;
        }

        /// <summary>
        /// Maps the current step to its scene panel. None, and any step not listed, gives null, so
        /// GoThroughMainStep then shows and wires no panel.
        /// </summary>
        GameObject GetMainStepUIPrefab()
        {
            GameObject retVal = null;

            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    retVal = TutorialPersonalOffice;
                    break;
                case GuideStep.TutorialSyncButton:
                    retVal = TutorialSyncButton;
                    break;
                case GuideStep.TutorialSyncMenu:
                    retVal = TutorialSyncMenu;
                    break;
                case GuideStep.TutorialAddressBook:
                    retVal = TutorialAddressBook;
                    break;
                case GuideStep.TutorialCloseSyncMenu:
                    retVal = TutorialCloseSyncMenu;
                    break;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    retVal = TutorialHandTrackingTeleportStart;
                    break;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    retVal = TutorialHandTrackingTeleportEnd;
                    break;
                case GuideStep.TutorialTurn:
                    retVal = TutorialTurn;
                    break;
                case GuideStep.TutorialTeleport:
                    retVal = TutorialTeleport;
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    retVal = TutorialCongratulationEnd;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns null when there is no current panel. Otherwise it expects the panel to carry a
        /// TutorialViverseHomePanelController.
        /// </summary>
        GameObject GetMainStepSkipBtn()
        {
            if (currentMainStepUI == null)
            {
                return null;
            }
            return currentMainStepUI.GetComponent<TutorialViverseHomePanelController>().GetSkipBtn();
        }

        /// <summary>
        /// Same contract as GetMainStepSkipBtn, but it returns the Next button.
        /// </summary>
        GameObject GetMainStepNextBtn()
        {
            if (currentMainStepUI == null)
            {
                return null;
            }
            return currentMainStepUI.GetComponent<TutorialViverseHomePanelController>().GetNextBtn();
        }

        /// <summary>
        /// Opens the dialog into tutorialConfirmDialogueController through the ref parameter. That
        /// field being non-null is what every step handler checks to pause the guide, so each
        /// callback passed in destroys the dialog through the same field. The hand-tracking layout
        /// is applied in that variant.
        /// </summary>
        void SetOpenConfirmDialogue(string sTitle, string sContent, string sConfirmBtn, string sCancelBtn,
            System.Action confirmCallback = null, System.Action cancelCallback = null)
        {
            VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref tutorialConfirmDialogueController);
            tutorialConfirmDialogueController.SetDialogue(sTitle, sContent, sConfirmBtn, sCancelBtn, confirmCallback, cancelCallback);
            if (isStartHandTrackingTutorial)
            {
                tutorialConfirmDialogueController.SetupHandTrackingUI();
            }
        }

        /// <summary>
        /// Chooses the reopen-menu hint: the hand-tracking text in that variant, the PAC text for a
        /// PAC controller, and the generic text otherwise.
        /// </summary>
        void ShowHintForOpenViverseMenu()
        {
            string keyString = "";
            if (isStartHandTrackingTutorial)
            {
                keyString = "STRING_Viverse_Tutorial_SurvivalGuide_Hint_OpenViverseMenu_HandTracking";
            }
            else if (GetControllerType() == ControllerType.PAC)
            {
                keyString = "STRING_Viverse_Tutorial_SurvivalGuide_Hint_OpenViverseMenu_PAC";
            }
            else
            {
                keyString = "STRING_Viverse_Tutorial_SurvivalGuide_Hint_OpenViverseMenu";
            }
            ShowHint(keyString);
        }

        //Telemetry
        void SendTelemetryIn()
        {
            // Called after currentGuideStep has moved, so it reports the page just entered.
            // SyncMenu, AddressBook and the hand-tracking teleport end step send nothing, and
            // Teleport and the hand-tracking teleport start step have one page name regardless of
            // variant.
            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Handtracking_Welcome"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Handtracking_Welcome");
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Welcome"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Welcome");
                    }
                    break;
                case GuideStep.TutorialSyncButton:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Handtracking_OpenVIVERSEMenu"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Handtracking_OpenVIVERSEMenu");
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_OpenVIVERSEMenu"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_OpenVIVERSEMenu");
                    }
                    break;
                case GuideStep.TutorialCloseSyncMenu:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Handtracking_CloseVIVERSEMenu"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Handtracking_CloseVIVERSEMenu");
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_CloseVIVERSEMenu"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_CloseVIVERSEMenu");
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Handtracking_Teleport"));
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Handtracking_Teleport");
                    break;
                case GuideStep.TutorialTurn:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Handtracking_Turn"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Handtracking_Turn");
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Turn"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Turn");
                    }
                    break;
                case GuideStep.TutorialTeleport:
                    EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Teleport"));
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Teleport");
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Handtracking_Finish"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Handtracking_Finish");
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("Tutorial_Finish"));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryIn : Tutorial_Finish");
                    }
                    break;
                case GuideStep.TutorialSyncMenu:
                    break;
                case GuideStep.TutorialAddressBook:
                    break;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called before currentGuideStep moves, so it reports the page being left, tagged with
        /// sType: "Next" when advancing, "Skip" from OnSkipTutorial. Steps and page names match
        /// SendTelemetryIn.
        /// </summary>
        void SendTelemetryOut(string sType = "Next")
        {
            switch (currentGuideStep)
            {
                case GuideStep.TutorialPersonalOffice:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Handtracking_Welcome", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Handtracking_Welcome : " + sType);
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Welcome", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Welcome : " + sType);
                    }
                    break;
                case GuideStep.TutorialSyncButton:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Handtracking_OpenVIVERSEMenu", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Handtracking_OpenVIVERSEMenu : " + sType);
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_OpenVIVERSEMenu", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_OpenVIVERSEMenu : " + sType);
                    }
                    break;
                case GuideStep.TutorialCloseSyncMenu:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Handtracking_CloseVIVERSEMenu", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Handtracking_CloseVIVERSEMenu : " + sType);
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_CloseVIVERSEMenu", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_CloseVIVERSEMenu : " + sType);
                    }
                    break;
                case GuideStep.TutorialHandtrackingTeleportStart:
                    EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Handtracking_Teleport", sType));
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Handtracking_Teleport : " + sType);
                    break;
                case GuideStep.TutorialTurn:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Handtracking_Turn", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Handtracking_Turn : " + sType);
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Turn", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Turn : " + sType);
                    }
                    break;
                case GuideStep.TutorialTeleport:
                    EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Teleport", sType));
                    Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Teleport : " + sType);
                    break;
                case GuideStep.TutorialCongratulationEnd:
                    if (isStartHandTrackingTutorial)
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Handtracking_Finish", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Handtracking_Finish : " + sType);
                    }
                    else
                    {
                        EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("Tutorial_Finish", sType));
                        Debug.Log("[PersonalOfficeSurvivalGuideDevice]::SendTelemetryOut : Tutorial_Finish : " + sType);
                    }
                    break;
                case GuideStep.TutorialSyncMenu:
                    break;
                case GuideStep.TutorialAddressBook:
                    break;
                case GuideStep.TutorialHandtrackingTeleportEnd:
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Tutorial Props
        /// <summary>
        /// Turns the spiral stairs collider on or off by finding "Elevator_Iris VV" and its "Spiral
        /// Stair Collider" child by name. If either object or the MeshCollider is missing, nothing
        /// happens.
        /// </summary>
        void SetActiveTeleportStairs(bool bActive)
        {
            GameObject elevator_iris = GameObject.Find("Elevator_Iris VV");
            if (elevator_iris != null)
            {
                Transform stairs = elevator_iris.transform.Find("Spiral Stair Collider");
                if (stairs != null)
                {
                    MeshCollider stairs_meshcollider = stairs.GetComponent<MeshCollider>();
                    if (stairs_meshcollider != null)
                    {
                        stairs_meshcollider.enabled = bActive;
                    }
                }
            }
        }
        #endregion
    }
}
