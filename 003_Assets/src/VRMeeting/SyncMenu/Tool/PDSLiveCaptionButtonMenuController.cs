/*
 * Drives the sync menu's live caption button, which toggles a caption UI rather than a hand-held
 * tool and opens the Settings menu's caption section as its option menu. The button hides itself
 * in Awake, in OnEnable and on caption-availability updates whenever CaptionManager reports
 * captions unavailable. It also disables itself when the current room's organization meeting data
 * is missing or of container type. Open state lives in the static isOpen flag, which is set both
 * by this button's clicks and by caption UI opened and closed events, so it follows the UI however
 * the UI was opened.
 */
using CaretSyncExtensions;
using CommonComponent;
using CommonComponent.WebRequest;
using Newtonsoft.Json;
using UnityEngine;
using VRMeeting.Events.Caption;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Altatro.VFB.OMC;
using VVH.Tutorial;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSLiveCaptionButtonMenuController : PDSIToolButtonMenuController
    {
        /// <summary>
        /// Assigned in SetMenuView through an as cast, so it is null if the view is of another
        /// type.
        /// </summary>
        private PDSLiveCaptionButtonMenuView liveCaptionButtonMenuView;

        /// <summary>
        /// Static, so one flag is shared by all instances and keeps its value after this object is
        /// destroyed; it decides whether the next click opens or closes.
        /// </summary>
        public static bool isOpen = false;

        /// <summary>
        /// SerializeField lets Unity fill this private reference from the scene or prefab.
        /// </summary>
        [SerializeField]
        private SetActivePDSLiveCaptionButtonMenuByServerHandler setActiveByServerHandler;


        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            base.SetMenuView(view);
            liveCaptionButtonMenuView = view as PDSLiveCaptionButtonMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Captions count as valid only when the CaptionManager singleton exists and reports them
        /// available; a missing manager is logged and treated as unavailable.
        /// </summary>
        private bool IsValid()
        {
            if (CaptionManager.instance == null)
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController::IsValid] CaptionManager.instance == null, return false");
                return false;
            }

            return CaptionManager.instance.IsCaptionAvailable();
        }


        protected override void Awake()
        {
            base.Awake();

            // Returning early skips every event subscription and the label setup, so an
            // unavailable button stays hidden and receives no updates, including later
            // availability events.
            if (!IsValid())
            {
                SetActive(false);
                return;
            }

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

            EventBus.StartListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpenedEvent);
            EventBus.StartListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosedEvent);

            EventBus.StartListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdateEvent);


            optionMenuName = "Live Caption Option Menu";
            liveCaptionButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_LiveCaption");
        }

        private void OnEnable()
        {
            // Rechecks availability each time the object becomes active, then announces that the
            // button is enabled.
            UpdateView();
            Debug.Log("[PDSLiveCaptionButtonMenuController::OnEnable] LiveCaptionButtonEnableEvent");
            EventBus.TriggerEvent(new LiveCaptionButtonEnableEvent());
        }

        /// <summary>
        /// Only ever turns things off: unavailable captions hide the whole button, and a failed
        /// IsToolEnabled marks the tool not enabled, but passing checks leave the current state as
        /// it is.
        /// </summary>
        private void UpdateView()
        {
            if (!IsValid())
            {
                SetActive(false);
                return;
            }

            if (!IsToolEnabled())
            {
                SetToolEnabled(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

            EventBus.StopListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpenedEvent);
            EventBus.StopListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosedEvent);

            EventBus.StopListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdateEvent);
        }

        private void OnCaptionAvailableStateUpdateEvent(CaptionAvailableStateUpdateEvent theEvent)
        {
            Debug.Log("[PDSLiveCaptionButtonMenuController::OnCaptionAvailableStateUpdateEvent]");
            // Availability can change at runtime, so the same check as OnEnable runs again.
            UpdateView();
        }

        public override void StartListeningHostControlLockEvent()
        {
            // Live caption ignores host-control lock requests, so both lock hooks return without
            // subscribing.
            return;
        }

        public override void StopListeningHostControlLockEvent()
        {
            return;
        }

        /// <summary>
        /// Keeps three states in step: SetActive(false) sets enabled to false and prohibited to
        /// true and deactivates the object, while SetActive(true) reverses all three.
        /// </summary>
        public void SetActive(bool isActive)
        {
            Debug.Log(string.Format("[PDSLiveCaptionButtonMenuController::SetActive] {0}", isActive));
            SetToolEnabled(isActive);
            SetToolProhibited(!isActive);
            // The object is deactivated last, so it is still active while the tool flags change.
            gameObject.SetActive(isActive);
        }

        #region Select Tool button

        /// <summary>
        /// Replaces the base click handling and toggles on the shared isOpen flag; the view's
        /// selection and option button are updated before the open or close event is raised.
        /// </summary>
        public override void OnToolButtonClicked(Hand hand, InputInfo inputInfo)
        {
            Debug.Log("[PDSLiveCaptionButtonMenuController::OnToolButtonClicked]");

            if (isOpen)
            {
                liveCaptionButtonMenuView.SetBoardSelected(false);
                liveCaptionButtonMenuView.SetOptionToolButtonActive(false);
                CloseTool(hand);
            }
            else
            {
                liveCaptionButtonMenuView.SetBoardSelected(true);
                liveCaptionButtonMenuView.SetOptionToolButtonActive(true);
                OpenTool(hand);
            }

            // Haptic feedback is sent only while no hand tracking is detected, and only to the
            // controller matching the clicked hand; any other hand value gets none.
            if (!CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking)
            {
                // Haptic vibrate
                switch (hand)
                {
                    case Hand.LEFT:
                        VRSystem.instance.LeftControllerManager.HapticPulse(toolSelectedHapticPulseTime);
                        break;
                    case Hand.RIGHT:
                        VRSystem.instance.RightControllerManager.HapticPulse(toolSelectedHapticPulseTime);
                        break;
                    default:
                        break;
                }
            }

            // With auto-hide on, the click only sets a flag so the sync menu is hidden later, not
            // here.
            if (PDSSyncMenuPocDevice.AutoHideSyncMenu)
            {
                PDSSyncMenuPocDevice.WaitLeftWedgeToHideSyncMenu = true;
            }
        }

        protected override void OpenTool(Hand hand)
        {
            Debug.Log("[PDSLiveCaptionButtonMenuController::OpenTool] Live Caption: " + hand);
            EventBus.TriggerEvent(new CreateLiveCaptionEvent(hand));
            // Telemetry is raised on every open through this path, but not when the UI is opened
            // through the events handled below.
            EventBus.TriggerEvent(new TelemetryOpenToolFromSyncMenuEvent(TelemetryOpenToolFromSyncMenuEvent.ToolName.LiveCaption));
            isOpen = true;
        }

        protected override void CloseTool(Hand hand)
        {
            Debug.Log("[PDSLiveCaptionButtonMenuController::CloseTool] Live Caption: " + hand);
            EventBus.TriggerEvent(new DestroyLiveCaptionEvent());
            isOpen = false;
        }
        #endregion Select Tool button

        #region Option menu

        public void OnToolOptionButtonClicked(Hand hand, InputInfo inputInfo)
        {
            Debug.Log("OnToolOptionButtonClicked");
            // SelectOnOptionButton runs with CurrentHoldHand forced to RightHand whatever hand was
            // clicked, and the hold state is reset to None right after, so no hold lasts past this
            // call.
            CurrentHoldHand = ToolOnHand.RightHand;
            SelectOnOptionButton(hand, inputInfo);
            CurrentHoldHand = ToolOnHand.None;
        }

        protected override void OpenOptionMenu(Hand menuSelectedHand, Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            Debug.Log("[PDSLiveCaptionButtonMenuController::OpenOptionMenu] Live Caption on " + toolHand + ", click menu hand: " + menuSelectedHand);

            // Instead of spawning an option menu, this opens the Live Caption section of the
            // Settings menu, tagged with the live caption shortcut as the launch method.
            PDSSettingsMenuHelper.OpenSettingsMenuSection(PDSSettingsMenuHelper.SettingsSection.LiveCaption, LaunchSettingsMenuMethod.ShortcutLiveCaption);
        }

        protected override void CloseOptionMenu(Hand menuSelectedHand)
        {
            Debug.Log("[PDSLiveCaptionButtonMenuController::CloseOptionMenu] Live Caption: " + menuSelectedHand);
            // Closing still goes through events: it destroys the caption option menu for the
            // clicking hand and raises the close-menu Se event.
            EventBus.TriggerEvent(new DestroyLiveCaptionOptionMenuEvent(menuSelectedHand));
            // Log
            EventBus.TriggerEvent(new PDSCloseToolOptionMenuSeEvent());
        }
        #endregion Option menu

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                // Uses the same localization key as Awake, so a language change shows the label in
                // the new language.
                liveCaptionButtonMenuView.ChangeToolLabelLanguage("STRING_BtnHint_LiveCaption");
            }
        }

        private void OnLiveCaptionUiOpenedEvent(LiveCaptionUiOpenedEvent theEvent)
        {
            // Brings the shared flag and the view in line with a caption UI opened by any route,
            // then raises LiveCaptionToolEnableEvent.
            isOpen = true;
            liveCaptionButtonMenuView.SetBoardSelected(true);
            liveCaptionButtonMenuView.SetOptionToolButtonActive(true);
            Debug.Log("[PDSLiveCaptionButtonMenuController::OnLiveCaptionUiOpenedEvent] LiveCaptionToolEnableEvent");
            EventBus.TriggerEvent(new LiveCaptionToolEnableEvent());
        }

        private void OnLiveCaptionUiClosedEvent(LiveCaptionUiClosedEvent theEvent)
        {
            // Mirrors the opened handler, so the next click opens the caption UI again.
            isOpen = false;
            liveCaptionButtonMenuView.SetBoardSelected(false);
            liveCaptionButtonMenuView.SetOptionToolButtonActive(false);
        }

        /// <summary>
        /// Each missing link in the chain from data manager to session, room, token and
        /// organization meeting data logs an error and returns false; for example a token of only
        /// spaces fails the IsNullOrWhiteSpace check. A meeting whose org type is container also
        /// returns false, so only a complete chain for a non-container meeting returns true.
        /// </summary>
        public bool IsToolEnabled()
        {
            if (VRMeetingDataManager.instance == null)
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController][IsToolEnabled][ERROR] VRMeetingDataManager.instance, disable");
                return false;
            }
            if (VRMeetingDataManager.instance.SessionData == null)
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController][IsToolEnabled][ERROR] VRMeetingDataManager.instance.SessionData, disable");
                return false;
            }
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController][IsToolEnabled][ERROR] VRMeetingDataManager.instance.SessionData.CurrentFileRoomData, disable");
                return false;
            }
            if (string.IsNullOrWhiteSpace(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController][IsToolEnabled][ERROR] CurrentFileRoomData.token, disable");
                return false;
            }
            // Read after the whitespace check, so the lookups below never receive a null or blank
            // token.
            string roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance == null)
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController][IsToolEnabled][ERROR] VRMeetingViverseForBusinessManager.Instance, disable");
                return false;
            }

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(roomToken) == null)
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController][IsToolEnabled][ERROR] GetOrgMeetingData NULL, disable");
                return false;
            }

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(roomToken))
            {
                Debug.Log("[PDSLiveCaptionButtonMenuController][IsToolEnabled] IN_CONTAINER, disable");
                return false;
            }
            return true;
        }
    }
}
