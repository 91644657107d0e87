/*
 * Shows and hides one shared message dialog in response to EventBus open and close events, filling
 * its title, message, buttons and optional checkbox row either from the event itself or from a
 * ViverseHomeDialog carried by the event. Listeners are added in OnEnable and removed in
 * OnDisable, and OnEnable needs the view field already set. Each accepted open records the dialog
 * goal, the message key and the sending menu; close events compare that menu by instance ID before
 * calling Hide, which resets this per-dialog state. Button clicks broadcast confirm or cancel
 * events that carry this controller, and a click counter force-hides the dialog on the second
 * click of one showing.
 */
using CommonComponent;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Gets its view through SetMenuView and creates no model; all dialog state lives in the fields
    /// below and lasts only until Hide.
    /// </summary>
    public class CommonMessageDlgCanvasController : MenuController
    {
        /// <summary>
        /// Whether this object is active is the dialog's visibility; open handlers activate it,
        /// Hide deactivates it, and IsDialogDisplaying reads it.
        /// </summary>
        public GameObject UIRoot;
        public GameObject confirmBtn;
        public GameObject cancelBtn;
        /// <summary>
        /// May be left unassigned; ResetCheckBoxObject and OnCheckBoxSelect both check for null.
        /// </summary>
        [SerializeField] private Toggle extendCheckToggle = null;
        public TextMeshProUGUI message;
        public TextMeshProUGUI title;

        /// <summary>
        /// When true, each open handler resizes the message box to its text height, with
        /// minPortraitContentH as the floor.
        /// </summary>
        [SerializeField] private bool isPortraitUi = false;

        private CommonMessageDlgCanvasView commonMessageDlgCanvasView;
        /// <summary>
        /// Read by OnBlackCanvasClick to ignore overlay clicks for some keys; Hide sets it back to
        /// "".
        /// </summary>
        private string messageKey = "";
        /// <summary>
        /// Decides whether an overlay click or the back button counts as confirm or as cancel.
        /// </summary>
        private bool isConfirmOnly;
        private DlgGoal dialogGoal = DlgGoal.None;
        /// <summary>
        /// Holds one argument object per goal. An open whose goalArgus is null leaves any earlier
        /// entry for that goal in place; only Hide clears the map.
        /// </summary>
        private Dictionary<DlgGoal, System.Object> viewerGoalArgus = new Dictionary<DlgGoal, object>();
        /// <summary>
        /// Floor for the portrait message height: a preferred height of 32 gives 50, while 80 stays
        /// 80.
        /// </summary>
        private readonly float minPortraitContentH = 50f;
        /// <summary>
        /// With a value of 2, the second confirm or cancel click within one showing forces Hide.
        /// </summary>
        private readonly int MAX_CLICK_COUNT = 2;
        /// <summary>
        /// Menu that sent the last OpenCommonMessageMenuEvent; a close event naming a menu only
        /// hides when it is this same instance.
        /// </summary>
        private MenuController vrCommonMenu = null;
        /// <summary>
        /// When set, the Viverse open handler takes the texts, button keys and dialog type from
        /// this object instead of from the event.
        /// </summary>
        private VerseHomeUI.ViverseHomeDialog vrViverseCommonMenu = null;
        /// <summary>
        /// Set to 0 by each open handler, so the limit counts clicks per showing.
        /// </summary>
        private int buttonClickCount = 0;

        public bool IsConfirmOnly 
        { 
            get { return isConfirmOnly; } 
        }

        /// <summary>
        /// Uses activeSelf, so it reports UIRoot's own flag even when a parent object is inactive.
        /// </summary>
        public bool IsDialogDisplaying
        {
            get { return UIRoot.activeSelf; }
        }

        public CommonMessageDlgCanvasController.DlgGoal DialogGoal
        {
            get { return dialogGoal; }
        }

        public MenuController VrCommonMenu 
        { 
            get { return vrCommonMenu; }
        }

		public VerseHomeUI.ViverseHomeDialog VrViverseCommonMenu
        {
			get { return vrViverseCommonMenu; }
		}

		#region Enum Define
		/// <summary>
		/// Chooses the buttons: ConfirmCancel shows both, OnlyConfirm shows confirm alone, NoneBtn
		/// shows neither.
		/// </summary>
		public enum DlgType
        {
            ConfirmCancel,
            OnlyConfirm,
            NoneBtn,
        }

        /// <summary>
        /// Names the flow the open dialog serves; listeners can read it back through DialogGoal,
        /// and it is the key for GetGoalArgus.
        /// </summary>
        public enum DlgGoal
        {
            None,
            //NonVrCheck
            NonVrInRoomQuit,
            NonVrInRoomMainScreenActive,
            NonVrInRoomWebViewScreenActive,
            NonVrUpSellLobbyUpSellDialog,
            NonVrUpSellLobbyUpSellAIODialog,
            NonVrSignOut,
            NonVrJoinRoomConfirmDialog,
            NonVrJoinContainerRoomConfirmDialog,
            NonVrJoinPersistentRoomConfirmDialog,
            NonVrJoinDynamicRoomConfirmDialog,
            NonVrInContainerQuitDialog,
            NonVrInPeristentRoomQuitDialog,
            NonVrInDynamicRoomQuitDialog,
            NonVrNoRoomPermissionDialog,
            NonVrNoAvailableRoomSessionDialog,
            NonVrClearWindowsDialog,
            NonVrNotifyBigScreenSharing,
			NonVrNotifyNewBigScreenSharing,
		}
		#endregion Enum Define

		/// <summary>
		/// The "as" cast leaves the field null if the view is of another type, and every later call
		/// on the view would then throw.
		/// </summary>
		protected override void SetMenuView(MenuView view)
        {
            commonMessageDlgCanvasView = view as CommonMessageDlgCanvasView;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Refreshes the localized view text before subscribing; each subscription here is matched
        /// by an unsubscription in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            commonMessageDlgCanvasView.OnLanguageChange();
            EventBus.StartListeningEvent<OpenCommonMessageMenuEvent>(OnReceiveShowCommonMessageMenu);
            EventBus.StartListeningEvent<CloseCommonMessageMenuEvent>(OnReceiveCloseCommonMessageMenu);
            EventBus.StartListeningEvent<OpenViverseViewerCommonMenuEvent>(OnOpenViverseViewerCommonMenuEvent);
            EventBus.StartListeningEvent<CloseViverseViewerCommonMenuEvent>(OnCloseViverseViewerCommonMenuEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<OpenCommonMessageMenuEvent>(OnReceiveShowCommonMessageMenu);
            EventBus.StopListeningEvent<CloseCommonMessageMenuEvent>(OnReceiveCloseCommonMessageMenu);
            EventBus.StopListeningEvent<OpenViverseViewerCommonMenuEvent>(OnOpenViverseViewerCommonMenuEvent);
            EventBus.StopListeningEvent<CloseViverseViewerCommonMenuEvent>(OnCloseViverseViewerCommonMenuEvent);
        }

        /// <summary>
        /// In non-VR mode every event is shown. Otherwise it is shown only when the state id is 17,
        /// the message key is in the list below, or the goal is one of the four join-confirm goals.
        /// For example, a VR-mode event with key "STRING_MessageMenu_Message_SignOut" is shown in
        /// any state.
        /// </summary>
        private void OnReceiveShowCommonMessageMenu(OpenCommonMessageMenuEvent nowEvent)
        {
            bool isHandle = true;
            if (!VRSystem.instance.IsNonVRMode)
            {
                isHandle = VRMeetingStateManager.instance.GetCurStateId() == 17;
                if (nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_InvalidAuthToken" ||
                    nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_AccountSuspended" ||
                    nowEvent.MessageKey == "STRING_Web_Request_Error_Invalid_Version" ||
                    nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_FreeUserTrial_NotSupportVR" ||
                    nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_NoUserPaidInfo" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_JoinWithViewerMode" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_Upgrade" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_UpgradeAIO" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_KickByOtherDevice" ||
                    nowEvent.MessageKey == "STRING_MessageMenu_Message_QuitAppAndSignOut" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_KickOtherDevice" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_RegisterDeviceFail" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_GetUserRemainingTimeFail" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_TrailEnd" ||
                    nowEvent.MessageKey == "STRING_MessageMenu_Message_InitSRanipal" ||
                    nowEvent.MessageKey == "PersonalSpaceMessage" ||
                    nowEvent.MessageKey == "STRING_MessageMenu_Message_SignOut" ||
                    nowEvent.MessageKey == "STRING_DownloadAssets_ConnectError" ||
                    nowEvent.MessageKey == "STRING_StaySignin_Content")
                {
                    isHandle = true;
                }

                if (nowEvent.DlgGoal == DlgGoal.NonVrJoinRoomConfirmDialog ||
                    nowEvent.DlgGoal == DlgGoal.NonVrJoinContainerRoomConfirmDialog ||
                    nowEvent.DlgGoal == DlgGoal.NonVrJoinPersistentRoomConfirmDialog ||
                    nowEvent.DlgGoal == DlgGoal.NonVrJoinDynamicRoomConfirmDialog)
                {
                    isHandle = true;
                }
            }

            if (!isHandle)
            {
                return;
            }

            // The texts are set before the buttons are configured, and the view applies
            // localization afterwards in OnLanguageChange.
            message.text = nowEvent.Message;
            title.text = nowEvent.Title;
            messageKey = nowEvent.MessageKey;
            vrCommonMenu = nowEvent.vrMenu;
            // isConfirmOnly is true only for OnlyConfirm, so with NoneBtn an overlay or back press
            // counts as cancel.
            if (nowEvent.DlgType == DlgType.ConfirmCancel)
            {
                cancelBtn.SetActive(true);
                confirmBtn.SetActive(true);
                isConfirmOnly = false;
            }
            else if (nowEvent.DlgType == DlgType.NoneBtn)
            {
                cancelBtn.SetActive(false);
                confirmBtn.SetActive(false);
                isConfirmOnly = false;
            }
            else if (nowEvent.DlgType == DlgType.OnlyConfirm)
            {
                cancelBtn.SetActive(false);
                confirmBtn.SetActive(true);
                isConfirmOnly = true;
            }

            // Untick the checkbox and drop earlier addition texts so nothing from a previous
            // dialog carries over.
            ResetCheckBoxObject();
            commonMessageDlgCanvasView.ClearAdditionTexts();
            dialogGoal = nowEvent.DlgGoal;
            if (nowEvent.goalArgus != null)
            {
                // Goal arguments are stored only when supplied, under the goal that was just
                // recorded.
                viewerGoalArgus[dialogGoal] = nowEvent.goalArgus;
            }
            commonMessageDlgCanvasView.SetConfirmButtonText(nowEvent.ConfirmButtonTextKey);
            commonMessageDlgCanvasView.SetCancelButtonText(nowEvent.CancelButtonTextKey);

            commonMessageDlgCanvasView.OnLanguageChange();
            UIRoot.SetActive(true);

            commonMessageDlgCanvasView.UpdateLayoutBySpecialLanguage();

            // The click count is reset after the dialog becomes visible, so every showing allows
            // one click before the forced hide.
            buttonClickCount = 0;
            Debug.Log("[CommonMessageDlgCanvasController::OnReceiveShowCommonMessageMenu] UI Visible.");

            // Dialog types with a plain checkbox show the "don't show again" text, the two
            // CheckBoxOption types show the "apply setting" text, and every other type hides the
            // checkbox row.
            if (nowEvent.DialogOptionType == VRMeetingDialogManager.DialogType.ConfirmWithCheckBox ||
                nowEvent.DialogOptionType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox ||
                nowEvent.DialogOptionType == VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox)
            {
                // Show checkBox Only
                string extenFieldMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_CheckBox_DontShowAgain");
                commonMessageDlgCanvasView.SetExtendFieldText(extenFieldMessage);
                commonMessageDlgCanvasView.SetExtendFieldActive(true);
            }
            else if (nowEvent.DialogOptionType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption ||
                     nowEvent.DialogOptionType == VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption)
            {
                // Show checkBox also addition.
                string extenFieldMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_CheckBox_ApplySetting");
                commonMessageDlgCanvasView.SetExtendFieldText(extenFieldMessage);
                commonMessageDlgCanvasView.SetExtendFieldActive(true);
            }
            else
            {
                commonMessageDlgCanvasView.SetExtendFieldActive(false);
            }

            // This runs last so that preferredHeight reflects the final localized message text.
            if (isPortraitUi)
            {
                // Align the height with UI design
                float setHeight = Mathf.Max(message.preferredHeight, minPortraitContentH);
                message.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, setHeight);
            }
        }

        /// <summary>
        /// In VR mode, a close whose goal is None or differs from the current goal is ignored
        /// unless the state id is 17, 5, 51 or 55; a close with the current non-None goal always
        /// passes. For example, goal None in state 5 passes, but goal None in state 3 does not.
        /// </summary>
        private void OnReceiveCloseCommonMessageMenu(CloseCommonMessageMenuEvent nowEvent)
        {
            if (!VRSystem.instance.IsNonVRMode)
            {
                if (nowEvent.DlgGoal == DlgGoal.None || this.dialogGoal != nowEvent.DlgGoal)
                {
                    if (VRMeetingStateManager.instance.GetCurStateId() != 17 &&
                        VRMeetingStateManager.instance.GetCurStateId() != 5 &&
                        VRMeetingStateManager.instance.GetCurStateId() != 51 &&
                        VRMeetingStateManager.instance.GetCurStateId() != 55)
                    {
                        return;
                    }
                }
            }

            // A close naming a menu hides only when it matches vrCommonMenu by instance ID; a
            // close with no menu hides whatever dialog is showing.
            if (nowEvent.vrMenu != null)
            {
                if (vrCommonMenu != null && nowEvent.vrMenu.GetInstanceID() == vrCommonMenu.GetInstanceID())
                {
                    Hide();
                }
                else
                {
                    return;
                }
            }

            Hide();
        }

        /// <summary>
        /// Uses the same VR-mode gating as OnReceiveShowCommonMessageMenu but has no join-goal
        /// exemption. It never stores goal arguments or sets vrCommonMenu.
        /// </summary>
        private void OnOpenViverseViewerCommonMenuEvent(OpenViverseViewerCommonMenuEvent nowEvent)
        {
            bool isHandle = true;
            if (!VRSystem.instance.IsNonVRMode)
            {
                isHandle = VRMeetingStateManager.instance.GetCurStateId() == 17;
                if (nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_InvalidAuthToken" ||
                    nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_AccountSuspended" ||
                    nowEvent.MessageKey == "STRING_Web_Request_Error_Invalid_Version" ||
                    nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_FreeUserTrial_NotSupportVR" ||
                    nowEvent.MessageKey == "STRING_ErrorHandling_UserLogin_NoUserPaidInfo" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_JoinWithViewerMode" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_Upgrade" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_UpgradeAIO" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_KickByOtherDevice" ||
                    nowEvent.MessageKey == "STRING_MessageMenu_Message_QuitAppAndSignOut" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_KickOtherDevice" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_RegisterDeviceFail" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_GetUserRemainingTimeFail" ||
                    nowEvent.MessageKey == "STRING_Business_Menu_Content_TrailEnd" ||
                    nowEvent.MessageKey == "STRING_MessageMenu_Message_InitSRanipal" ||
                    nowEvent.MessageKey == "PersonalSpaceMessage" ||
                    nowEvent.MessageKey == "STRING_MessageMenu_Message_SignOut" ||
                    nowEvent.MessageKey == "STRING_DownloadAssets_ConnectError" ||
                    nowEvent.MessageKey == "STRING_StaySignin_Content")
                {
                    isHandle = true;
                }
            }

            if (!isHandle)
            {
                return;
            }

            vrViverseCommonMenu = nowEvent.vrMenu;
            ResetCheckBoxObject();
            commonMessageDlgCanvasView.ClearAdditionTexts();
            dialogGoal = nowEvent.DlgGoal;
            UIRoot.SetActive(true);

            commonMessageDlgCanvasView.UpdateLayoutBySpecialLanguage();

            buttonClickCount = 0;
            // With a dialog object, every text and button setting comes from it. Without one, only
            // the message, title and key come from the event, and button visibility and
            // isConfirmOnly stay as they were last set.
            if (vrViverseCommonMenu != null)
            {
                Debug.Log("[CommonMessageDlgCanvasController::OnOpenViverseViewerCommonMenuEvent] UI Visible.");
                message.text = vrViverseCommonMenu.GetContentText();
                title.text = vrViverseCommonMenu.GetTitleText();
                // An empty title with a visible icon falls back to the generic localized message
                // title.
                if (string.IsNullOrEmpty(title.text) && vrViverseCommonMenu.IsIconVisible())
                {
                    title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Title");
                }

                messageKey = vrViverseCommonMenu.contentKey;

                commonMessageDlgCanvasView.SetConfirmButtonText(vrViverseCommonMenu.nextKey);
                commonMessageDlgCanvasView.SetCancelButtonText(vrViverseCommonMenu.skipKey);
                commonMessageDlgCanvasView.SetAddtionTexts(vrViverseCommonMenu.AdditionStrings);

                // ViverseNoButton hides both buttons. ViverseConfirm and
                // ViverseConfirmWithCheckBox show confirm only, and the other types show both. For
                // example, ViverseConfirmCancelWithCheckBoxOption gives isConfirmOnly false, both
                // buttons and the "apply setting" checkbox.
                if (vrViverseCommonMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseNoButton)
                {
                    isConfirmOnly = false;
                    cancelBtn.SetActive(false);
                    confirmBtn.SetActive(false);
                }
                else
                {
                    isConfirmOnly = (vrViverseCommonMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirm || 
                                     vrViverseCommonMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox);
                    cancelBtn.SetActive(!isConfirmOnly);
                    confirmBtn.SetActive(vrViverseCommonMenu.DialogType != VRMeetingDialogManager.DialogType.ViverseNoButton);
                }

                if (vrViverseCommonMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox)
                {
                    // Show checkBox Only
                    string extenFieldMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_CheckBox_DontShowAgain");
                    commonMessageDlgCanvasView.SetExtendFieldText(extenFieldMessage);
                    commonMessageDlgCanvasView.SetExtendFieldActive(true);
                }
                else if (vrViverseCommonMenu.DialogType == VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption)
                {
                    // Show checkBox also addition.
                    string extenFieldMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_CheckBox_ApplySetting");
                    commonMessageDlgCanvasView.SetExtendFieldText(extenFieldMessage);
                    commonMessageDlgCanvasView.SetExtendFieldActive(true);
                }
                else
                {
                    commonMessageDlgCanvasView.SetExtendFieldActive(false);
                }
            }
            else
            {
                message.text = nowEvent.Message;
                title.text = nowEvent.Title;
                messageKey = nowEvent.MessageKey;
                commonMessageDlgCanvasView.SetExtendFieldActive(false);
            }

            // Localization runs after all keys are set in either branch, and before the portrait
            // height is measured.
            commonMessageDlgCanvasView.OnLanguageChange();

            if (isPortraitUi)
            {
                // Align the height with UI design
                float setHeight = Mathf.Max(message.preferredHeight, minPortraitContentH);
                message.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, setHeight);
            }
        }

        /// <summary>
        /// Unlike the non-Viverse close, this has no VR state check; it matches only the menu
        /// against vrViverseCommonMenu by instance ID, and a null menu always hides.
        /// </summary>
        private void OnCloseViverseViewerCommonMenuEvent(CloseViverseViewerCommonMenuEvent nowEvent)
        {
            if (nowEvent.vrMenu != null)
            {
                if (vrViverseCommonMenu != null && nowEvent.vrMenu.GetInstanceID() == vrViverseCommonMenu.GetInstanceID())
                {
                    Hide();
                }
                else
                {
                    return;
                }
            }

            Hide();
        }

        /// <summary>
        /// Resets the goal, goal arguments, message key and both menu references, then hides the
        /// root. buttonClickCount and isConfirmOnly are left alone, because the next open sets
        /// them.
        /// </summary>
        private void Hide()
        {
            Debug.Log("[CommonMessageDlgCanvasController::Hide] ");

            dialogGoal = DlgGoal.None;
            viewerGoalArgus.Clear();
            messageKey = "";
            vrCommonMenu = null;
            vrViverseCommonMenu = null;
            UIRoot.SetActive(false);
        }

        /// <summary>
        /// The parameter is only logged. The event is raised before the click count is updated, so
        /// a listener that runs inside TriggerEvent still sees the goal and arguments before any
        /// forced Hide.
        /// </summary>
        public void OnConfirmClick(bool isConfirmOnly)
        {
            Debug.Log("[CommonMessageDlgCanvasController::OnConfirmClick] isConfirmOnly:" + isConfirmOnly.ToString());
            EventBus.TriggerEvent<CommonConfirmMenuClickedEvent>(new CommonConfirmMenuClickedEvent(this));
            HandleButtonClickCountLogic();
        }


        public void OnCancelClick()
        {
            Debug.Log("[CommonMessageDlgCanvasController::OnCancelClick] ");
            EventBus.TriggerEvent<CommonCancelMenuClickedEvent>(new CommonCancelMenuClickedEvent(this));
            HandleButtonClickCountLogic();
        }

        /// <summary>
        /// For the listed message keys an overlay click does nothing. Otherwise it acts like the
        /// back button: confirm when only confirm is offered, cancel when not.
        /// </summary>
        public void OnBlackCanvasClick()
        {
            Debug.Log("[CommonMessageDlgCanvasController::OnBlackCanvasClick] ");
            if(messageKey== "STRING_Business_Menu_Content_KickByOtherDevice" ||
                messageKey== "STRING_Business_Menu_Content_KickOtherDevice" ||
                messageKey== "STRING_Business_Menu_Content_RegisterDeviceFail" ||
                messageKey== "STRING_Viewer_MessageMenu_Message_ClearSpace" ||
                messageKey== "STRING_StaySignin_Content" ||
                messageKey== "STRING_Business_Menu_Desc_ActOtherDevice" ||
                messageKey== "STRING_Business_Menu_Desc_ResumeAct" ||
                messageKey== "STRING_MessageMenu_Message_ApplySettings")
            {
                Debug.Log("[CommonMessageDlgCanvasController::OnBlackCanvasClick] Don't handle this event by overlay click. value:" + messageKey);
                return;
            }

            if (isConfirmOnly)
            {
                OnConfirmClick(isConfirmOnly: true);
            }
            else
            {
                OnCancelClick();
            }
        }

        /// <summary>
        /// Unlike the overlay click, this applies no message-key exceptions.
        /// </summary>
        public void HandleBackButtonClick()
        {
            Debug.Log("[CommonMessageDlgCanvasController::HandleBackButtonClick] ");
            if (isConfirmOnly)
            {
                OnConfirmClick(isConfirmOnly: true);
            }
            else
            {
                OnCancelClick();
            }
        }

        /// <summary>
        /// Raises the checkbox event only while the toggle is active in the hierarchy, so a change
        /// made while its row is hidden is not broadcast.
        /// </summary>
        public void OnCheckBoxSelect(bool isCheck)
        {
            Debug.Log("[CommonMessageDlgCanvasController::OnCheckBoxSelect] isCheck:" + isCheck.ToString());

            // Send Event
            if (extendCheckToggle != null)
            {
                if (extendCheckToggle.gameObject.activeInHierarchy)
                {
                    EventBus.TriggerEvent<CommonCheckBoxSelectedEvent>(new CommonCheckBoxSelectedEvent(this, isCheck));
                }
                else
                {
                    Debug.LogError("[CommonMessageDlgCanvasController::OnCheckBoxSelect] Don't send event because object is disable.");
                }
            }
            else
            {
                Debug.LogError("[CommonMessageDlgCanvasController::OnCheckBoxSelect] Can't find target component");
            }
        }

        /// <summary>
        /// Called by both open handlers so each dialog starts with the checkbox unticked.
        /// </summary>
        private void ResetCheckBoxObject()
        {
            SetToogleOn(extendCheckToggle, false);
        }

        /// <summary>
        /// Does nothing when the toggle is null.
        /// </summary>
        private void SetToogleOn(Toggle toggle, bool value)
        {
            if (toggle != null)
            {
                toggle.isOn = value;
            }
        }

        /// <summary>
        /// First click: count 1, nothing happens. Second click: count 2, which reaches
        /// MAX_CLICK_COUNT, so Hide runs no matter what listeners did.
        /// </summary>
        private void HandleButtonClickCountLogic()
        {
            buttonClickCount++;
            if (buttonClickCount >= MAX_CLICK_COUNT)
            {
                Debug.LogError("[CommonMessageDlgCanvasController::OnCheckBoxSelect] Unexpect case, click count too much, force close UI.");
                Hide();
            }
        }

        /// <summary>
        /// Returns null when no arguments were stored for the goal, which is also the case after
        /// any Hide, because Hide clears the map. Callers must cast the result themselves.
        /// </summary>
        public System.Object GetGoalArgus(DlgGoal theGoal)
        {
            if (viewerGoalArgus.ContainsKey(theGoal))
            {
                return viewerGoalArgus[theGoal];
            }
            return null;
        }
    }
}
