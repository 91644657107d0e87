/*
 * Runs the sign-out button of the sync menu. It sets the button's localized hint, shows or hides
 * the button using the icon strategy, and asks the user to confirm before signing out. Signing out
 * either stops the application or requests a state change and clears the signed-in user data. The
 * isLeaving flag is set while the confirmation is pending so that only one dialog opens at a time.
 * Cancelling, going to another office, or entering or leaving the dressing room clears that flag
 * and destroys the dialog. Listeners are added in Awake and removed in OnDestroy.
 */
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using VerseHomeUI;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.LifeCycle;
using VRMeeting.Events.PDS;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.Events;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.ViverseHome.Events;
using VRMeeting.ViverseHomeUI.Events;
using TMPro;

namespace VRMeeting.SyncMenu.CentralFunction
{
    public class PDSSignoutFunction : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI hintText;

        [SerializeField]
        private LayoutElement signoutLayout;

        [SerializeField]
        private GameObject signout;

        /// <summary>
        /// The strategy is asked about this icon type to decide whether the button is shown.
        /// </summary>
        [SerializeField]
        private IconTypeSO.IconType iconType = IconTypeSO.IconType.signout;

        /// <summary>
        /// Filled by reference through the dialog manager; when it stays null, DoSignout falls back
        /// to the manager's generic confirm dialog.
        /// </summary>
        private ViverseHomeDialog leavingDialogController;

        private PDSSyncMenuIconsStrategy strategy = PDSSyncMenuIconsStrategy.Create();

        /// <summary>
        /// True from the moment a confirmation dialog is opened until cancel or one of the reset
        /// events, so repeated clicks are ignored in between.
        /// </summary>
        private bool isLeaving;
        /// <summary>
        /// Set in the inspector, then overwritten by the dressing room and office events; it
        /// decides where the dialog is placed.
        /// </summary>
        [SerializeField] private bool isDressingRoom;

        private void Awake()
        {
            // Registered in Awake, not OnEnable, so events are still received while the object is
            // disabled.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<LeaveRequestFromDressingRoomEvent>(OnLeaveRequestFromDressingRoomEvent);
            EventBus.StartListeningEvent<EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StartListeningEvent<ExitDressingRoomEvent>(OnExitDressingRoomEvent);
            EventBus.StartListeningEvent<GoToOtherOfficeEvent>(OnGoToOtherOfficeEvent);
        }

        private void OnEnable()
        {
            ChangeLanguage();
            // Visibility is only evaluated here, so a change in the strategy's answer takes effect
            // the next time the object is enabled.
            UpdateView();
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<LeaveRequestFromDressingRoomEvent>(OnLeaveRequestFromDressingRoomEvent);
            EventBus.StopListeningEvent<EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StopListeningEvent<ExitDressingRoomEvent>(OnExitDressingRoomEvent);
            EventBus.StopListeningEvent<GoToOtherOfficeEvent>(OnGoToOtherOfficeEvent);
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }

        private void ChangeLanguage()
        {
            if (hintText != null)
            {
                hintText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_SignOut");
            }
        }

        private void UpdateView()
        {
            if (strategy.isNeedShow(iconType))
            {
                if (signoutLayout != null)
                {
                    // Both the layout flag and the active state are switched, so a hidden button
                    // leaves no empty slot in the layout.
                    signoutLayout.ignoreLayout = false;
                }

                if (signout != null)
                {
                    signout.SetActive(true);
                }
            }
            else
            {
                if (signoutLayout != null)
                {
                    signoutLayout.ignoreLayout = true;
                }

                if (signout != null)
                {
                    signout.SetActive(false);
                }
            }
        }

        public void Signout()
        {
            // Telemetry is sent before any check, so a click is recorded even when DoSignout
            // ignores it.
            EventBus.TriggerEvent(new TelemetryClickSyncMenuButtonEvent("Sign out"));
            DoSignout();
        }

        private void DoSignout()
        {
            // In state 51, or when there is no current room data, the application is stopped at
            // once with no confirmation.
            if (VRMeetingStateManager.instance.GetCurStateId() == 51)
            {
                Debug.Log("PDSSignoutFunction:DoSignout: VRMeetingStateManager.instance.GetCurStateId() == (int)VRMeetingStateEnum.NewLobbyLandingState");
                VRMeetingErrorHandlingManager.instance.StopApplication();
                return;
            }
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                Debug.Log("PDSSignoutFunction:DoSignout: VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null");
                VRMeetingErrorHandlingManager.instance.StopApplication();
                return;
            }
            if (isLeaving)
            {
                Debug.Log("[PDSSignoutFunction::DoSignout] Currently the app is signing out, ignore OpenDialog.");
                return;
            }
            
            // The sync menu is closed before the dialog opens, and isLeaving is set before the
            // dialog calls can return.
            EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
            isLeaving = true;
            string dialogKey = "QuitAppAndSignOutDialog";

            // Tries the home-style dialog first; a null controller afterwards means the generic
            // dialog path below is used.
            VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref leavingDialogController, dialogKey);
            if (leavingDialogController == null)
            {
                VRMeetingDialogManager.instance.OpenDialog(dialogKey, VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.ViverseConfirmCancel, "STRING_MessageMenu_Title_SignOut", "STRING_MessageMenu_Message_SignOut", "STRING_BtnHint_SignOut", null, OnSignoutConfirmed, OnSignoutCanceled);
            }
            else
            {
                // This path uses the sign-out button key for confirm, while the generic path uses
                // the hint key.
                leavingDialogController.SetDialogue("STRING_MessageMenu_Title_SignOut", "STRING_MessageMenu_Message_SignOut", "STRING_MessageMenu_Btn_SignOut", "STRING_MessageMenu_Btn_Cancel", OnSignoutConfirmed, OnSignoutCanceled);
                leavingDialogController.AlignContentToMiddle();
                // In the dressing room the dialog stops following the player and is placed at the
                // lobby common menu position and rotation.
                if (isDressingRoom)
                {
                    leavingDialogController.SetAlwaysMoveInFrontOfPlayer(false);
                    var pos = NewLobby.UiGlobal.LobbyCommonMenuPos;
                    var rot = NewLobby.UiGlobal.LobbyCommonMenuEulerAngle;
                    leavingDialogController.SetTransform(pos, rot);
                }
                // The dialog is opened explicitly here only in non-VR mode.
                if (VRSystem.instance.IsNonVRMode)
                {
                    leavingDialogController.Open();
                }
            }
            // Sent on both dialog paths, but not when the method stopped early.
            EventBus.TriggerEvent(new LeaveMeetingDialogOpenedEvent());
        }

        private void OnSignoutConfirmed()
        {
            Debug.Log("[PDSSignoutFunction::OnSignoutConfirmed]");
            // This flag is set before the branch, so it is set on the fast-pass path too.
            VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = true;
            if (AddressBookUtils.IsSupportBusinessCommunity)
            {
                VRMeetingVFBCommunityManager.instance.SetStatusOffline();
            }
            // With a fast-pass ticket the app stops; isLeaving stays true and the dialog is not
            // destroyed here.
            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                VRMeetingErrorHandlingManager.instance.StopApplication();
            }
            else
            {
                isLeaving = true;
                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.SignOut));
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                // Requests state 38 after the leave cause and menu selection events, so listeners
                // learn the cause before the state changes.
                EventBus.TriggerEvent(new StateToChangeEvent(38));
                VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leavingDialogController);
                // Clears the local user's business info and the cached meetings data after the
                // dialog is destroyed.
                VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = null;
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ClearMeetingsData();
            }
        }

        private void OnSignoutCanceled()
        {
            Debug.Log("[PDSSignoutFunction::OnSignoutCanceled]");
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leavingDialogController);
            // Clearing the flag lets the next click open a new dialog.
            isLeaving = false;
        }

        private void OnLeaveRequestFromDressingRoomEvent(LeaveRequestFromDressingRoomEvent inEvent)
        {
            // Only logs; the event changes no state here.
            Debug.Log("[PDSSignoutFunction::OnLeaveRequestFromDressingRoomEvent]");
        }

        private void OnGoToOtherOfficeEvent(GoToOtherOfficeEvent theEvent)
        {
            // Each of the three reset handlers clears isLeaving and destroys any open dialog; they
            // differ only in the value given to isDressingRoom.
            isLeaving = false;
            isDressingRoom = false;
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leavingDialogController);
        }

        private void OnEnterDressingRoomEvent(EnterDressingRoomEvent theEvent)
        {
            isLeaving = false;
            isDressingRoom = true;
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leavingDialogController);
        }

        private void OnExitDressingRoomEvent(ExitDressingRoomEvent theEvent)
        {
            isLeaving = false;
            isDressingRoom = false;
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leavingDialogController);
        }
    }
}
