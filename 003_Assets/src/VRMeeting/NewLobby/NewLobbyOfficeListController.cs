/*
 * Runs a lobby panel that lists the personal offices the user has been invited to, fetched from a
 * web service and shown as rows drawn from a reusable pool. On lobby start it first shows a dialog
 * explaining a forced leave from the last office, if there was one, and then asks whether a
 * pending office token should be added to the invited list; every branch of that chain ends in
 * GetOfficeList. GetOfficeList hides the current rows, sends the request, and a coroutine rebuilds
 * the rows one per frame before resizing the content and scroll bar. Edit mode lets the user
 * toggle rows and remove them, and each rebuild or removal publishes the remaining offices through
 * PersonalOfficeListUpdateEvent. The edit, delete and cancel buttons only raise
 * NewLobbyBtnClickedEvent, and the matching cases in OnNewlobbyBtnClicked do the work.
 */
using CommonComponent;
using CommonComponent.Multiplayer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Controller;
using VRMeeting.Dialog;
using VRMeeting.Events.PersonalOffice;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.IOC.UI.Register;
using VRMeeting.IOC.UI.Release;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Multiplayer;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Lobby office-list panel. Active rows live in officeItemList, and hidden rows wait in
    /// officeItemPool for reuse, so rows are created only when the pool runs dry. Dialogs are shown
    /// through one board object that is created once and then reused.
    /// </summary>
    public class NewLobbyOfficeListController : NewLobbyBaseController
    {
        [SerializeField]
        private GameObject officeListRoot;
        [SerializeField]
        private GameObject officePanel;
        [SerializeField]
        private GameObject scrollBarBackground;
        [SerializeField]
        private GameObject loadingCycle;
        [SerializeField]
        private GameObject noOfficeInvitation;
        [SerializeField]
        private GameObject refreshBtnObj;
        [SerializeField]
        private GameObject editBtnObj;
        [SerializeField]
        private GameObject cancelBtnObj;
        [SerializeField]
        private GameObject deleteBtnObj;
        [SerializeField]
        private SingleContentRectScrollBarHelper singleContentRectScrollBarHelper;
        [SerializeField]
        private BoxCollider edgeCollider;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private InteractButton refreshButton;
        [SerializeField]
        private InteractButton editButton;
        [SerializeField]
        private InteractButton cancelButton;

        /// <summary>
        /// Rows currently shown, in the order of the last fetched list after sorting. Positions in
        /// this list are matched by index against toggle lists that come from the editor.
        /// </summary>
        private List<OfficeItemController> officeItemList = new List<OfficeItemController>();
        /// <summary>
        /// Hidden rows ready for reuse. ClearStoredOffice and RemovedSelectedEditOffice push rows
        /// here, and GenerateOfficeList always takes the row at index 0.
        /// </summary>
        private List<OfficeItemController> officeItemPool = new List<OfficeItemController>(); 
        /// <summary>
        /// Buffer of office info that is sent to the editor. It is cleared and refilled in place,
        /// and this same list instance goes into every PersonalOfficeListUpdateEvent.
        /// </summary>
        private List<PersonalOfficeRoomInfo> officeRoomInfo = new List<PersonalOfficeRoomInfo>();

        /// <summary>
        /// Message board instantiated on the first dialog and kept for later dialogs, so the board
        /// is never created twice.
        /// </summary>
        private GameObject dynamicBoardObject;
        /// <summary>
        /// Scratch reference that ClearStoredOffice uses while it moves rows into the pool.
        /// </summary>
        private OfficeItemController officeRoomItem;
        /// <summary>
        /// Dialog component taken from dynamicBoardObject the first time a dialog is needed. Later
        /// calls reuse it.
        /// </summary>
        private NewLobbyCommonDailogController commonDailogController;

        #region Unity func

        /// <summary>
        /// Checks every shown row against edgeCollider once per frame, so rows scrolled past the
        /// list edge are handled at once.
        /// </summary>
        private void Update()
        {
            OnSliderBarPressed();
        }

        #endregion

        #region Implement NewLobbyBaseController function
        /// <summary>
        /// Applies lobby-wide button events to this panel. Some cases show or hide the whole panel,
        /// some dim it while another flow runs, and the office-list cases switch edit mode or
        /// delete rows.
        /// </summary>
        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.CreateMeetingBtn:
                    {
                        officePanel.SetActive(false);
                        break;
                    }
                case NewLobbyLandingBtnType.BookMeetingBtn:
                case NewLobbyLandingBtnType.CancelBookingMeetingBtn:
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                case NewLobbyLandingBtnType.CancelSelectPersonalSpaceBtn:
                    {
                        officePanel.SetActive(true);
                        break;
                    }
                case NewLobbyLandingBtnType.LoginRoomBtn:
                case NewLobbyLandingBtnType.QRCodeScanBtn:
                    {
                        // currentBtnStatus false dims the panel and disables its buttons. True
                        // restores them.
                        if (!theEvent.currentBtnStatus)
                        {
                            SetUIInteractive(false);
                        }
                        else
                        {
                            SetUIInteractive(true);
                        }
                        break;
                    }
                case NewLobbyLandingBtnType.LobbyPersonalSpaceBtn:
                    {
                        officePanel.SetActive(false);
                        break;
                    }
                case NewLobbyLandingBtnType.SelfOfficeBtnClicked:
                    {
                        SetUIInteractive(false);
                        break;
                    }
                case NewLobbyLandingBtnType.JoinOfficeFailDBCancelBtn:
                    {
                        SetUIInteractive(true);
                        break;
                    }
                case NewLobbyLandingBtnType.OfficeListEditBtn:
                    {
                        SetEditModeUI(true);
                        break;
                    }
                case NewLobbyLandingBtnType.OfficeListCancelBtn:
                    {
                        SetEditModeUI(false);
                        break;
                    }
                case NewLobbyLandingBtnType.OfficeListDeleteBtn:
                    {
                        RemovedSelectedEditOffice();
                        break;
                    }
                // These button types, and any others not listed, leave this panel unchanged.
                case NewLobbyLandingBtnType.AgendaBackToTodayBtn:
                case NewLobbyLandingBtnType.BookMeetingBackToTodayBtn:
                case NewLobbyLandingBtnType.StartMeetingBtn:
                case NewLobbyLandingBtnType.CreateMeetingStartDateBtn:
                case NewLobbyLandingBtnType.UpsellBtn:
                case NewLobbyLandingBtnType.EnterPersonalSpaceBtn:
                default:
                    {                     
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets the empty-list notice and the scroll bar, then starts the loading chain. A
        /// non-manual forced leave first shows the reason dialog, and its buttons continue into
        /// CheckOfficeAddToList.
        /// </summary>
        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
            noOfficeInvitation.SetActive(false);
            singleContentRectScrollBarHelper.RefreshScrollBar();
            scrollBarBackground.SetActive(singleContentRectScrollBarHelper.IsScrollBarEnable);

            if (VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason != ForceLeaveRoomReason.Manual)
            {
                CreateLeaveOfficeReasonListDB();
            }
            else
            {
                CheckOfficeAddToList();
            }
        }

        /// <summary>
        /// Subscriptions run while the panel is enabled. OnDisabled removes the same five handlers,
        /// so the two lists have to stay paired.
        /// </summary>
        protected override void OnEnabled()
        {
            EventBus.StartListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnJoinRoomComplete);
            EventBus.StartListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StartListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
            EventBus.StartListeningEvent<PersonalOfficeRefreshEvent>(OnPersonalOfficeRefreshEvent);
            EventBus.StartListeningEvent<PersonalOfficeEditorListEvent>(OnPersonalOfficeEditorListEvent);
        }

        protected override void OnDisabled()
        {
            EventBus.StopListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnJoinRoomComplete);
            EventBus.StopListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StopListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
            EventBus.StopListeningEvent<PersonalOfficeRefreshEvent>(OnPersonalOfficeRefreshEvent);
            EventBus.StopListeningEvent<PersonalOfficeEditorListEvent>(OnPersonalOfficeEditorListEvent);
        }
        #endregion

        #region privateFunction

        /// <summary>
        /// Dims the canvas to half alpha when inactive and turns every row button, plus the refresh
        /// and edit buttons, on or off. The cancel and delete buttons are not touched here.
        /// </summary>
        private void SetUIInteractive(bool active)
        {
            if (active)
            {
                canvasGroup.alpha = 1;
            }
            else
            {
                canvasGroup.alpha = 0.5f;
            }
            foreach (OfficeItemController tempController in officeItemList)
            {
                tempController.SetButtonEnabled(active);
            }

            refreshButton.SetBtnEnable(active);
            editButton.SetBtnEnable(active);
        }

        /// <summary>
        /// A failed join leaves the panel visible. A successful join hides it.
        /// </summary>
        private void OnJoinRoomComplete(NewLobbyJoinRoomCompleteEvent theEvent)
        {
            if (theEvent.isSuccess)
            {
                officePanel.SetActive(false);
            }
        }

        /// <summary>
        /// Confirming a room ID and password starts a join, so the list is dimmed until a button
        /// event re-enables it. OnDBRetryButtonClicked raises this same event.
        /// </summary>
        private void On2DUIConfirmClicked(UI2DRoomIdPasswordConfirmClickEvent nowEvent)
        {
            SetUIInteractive(false);
        }

        private void OnRecurrentMeetingConfirmClicked(RecurrentMeetingClickedConfirmEvent nowEvent)
        {
            SetUIInteractive(false);
        }

        /// <summary>
        /// An external refresh request follows the same path as the refresh button.
        /// </summary>
        private void OnPersonalOfficeRefreshEvent(PersonalOfficeRefreshEvent nowEvent)
        {
            OnRefreshButtonClicked();
        }

        /// <summary>
        /// Turns the editor's entries into a plain list of toggle states, keeping their order. The
        /// entry at position i applies to the row at position i in officeItemList.
        /// </summary>
        private void OnPersonalOfficeEditorListEvent(PersonalOfficeEditorListEvent nowEvent)
        {
            List<bool> tempList = new List<bool>();
            for (int i = 0; i < nowEvent.editorList.Count; i++)
            {
                tempList.Add(nowEvent.editorList[i].toggle);
            }

            OnViewerModeDeleteBtnClicked(tempList);
        }

        /// <summary>
        /// Sets the content height so that it fits officeCount rows. For example, with padding 10
        /// above and 10 below, 3 cells of 100 and spacing 5, the height is 10 + 300 + 2 × 5 + 10 =
        /// 330. The width is kept as it is.
        /// </summary>
        private void RefreshRoomListView(int officeCount, float cellHeight)
        {
            RectTransform roomListRT = officeListRoot.GetComponent<RectTransform>();
            var roomListLayoutGorup = officeListRoot.GetComponent<VerticalLayoutGroup>();

            var contentHeight = roomListLayoutGorup.padding.top + (officeCount * cellHeight)
                                + (officeCount - 1) * roomListLayoutGorup.spacing + roomListLayoutGorup.padding.bottom;

            roomListRT.sizeDelta = new Vector2(roomListRT.sizeDelta.x, contentHeight);
        }

        /// <summary>
        /// Asks the service to add the pending office token, then clears LastOfficeToken so later
        /// calls to CheckOfficeAddToList go straight to GetOfficeList.
        /// </summary>
        private void AddOfficeToList()
        {
            var roomManagementHelper = new WebServiceRoomManagementHelper();
            roomManagementHelper.AddRoomToInvitedOfficeList(AppFlowUtils.LastOfficeToken, OnAddRoomToInviteOfficeReceived);
            AppFlowUtils.LastOfficeToken = string.Empty;
        }

        /// <summary>
        /// A result code of 1 counts as success. Both outcomes are only logged, and the list is
        /// fetched again either way.
        /// </summary>
        private void OnAddRoomToInviteOfficeReceived(AccountBaseResult accountBaseResult)
        {
            if (accountBaseResult.nResultCode == 1)
            {
                Debug.LogFormat("[{0}][{1}] : {2}",
                    nameof(NewLobbyOfficeListController),
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "Add invited office success.");
            }
            else
            {
                Debug.LogFormat("[{0}][{1}] : {2}",
                    nameof(NewLobbyOfficeListController),
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "Add office fail.");
            }

            GetOfficeList();
        }

        /// <summary>
        /// Asks the service whether the office for this token is already on the user's invited
        /// list. The answer arrives in OnRoomInvitedOfficeListReceived.
        /// </summary>
        private void IsOfficeAddToList(string token)
        {
            var roomManagementHelper = new WebServiceRoomManagementHelper();
            roomManagementHelper.IsRoomInInvitedOfficeList(token, OnRoomInvitedOfficeListReceived);
        }

        /// <summary>
        /// On success, the result object is read as a bool. True means the office is already
        /// listed, so the list is just reloaded. False opens the add-to-list dialog. A failed
        /// request also just reloads the list.
        /// </summary>
        private void OnRoomInvitedOfficeListReceived(AccountBaseResult accountBaseResult)
        {
            if (accountBaseResult.nResultCode == 1)
            {
                Debug.LogFormat("[{0}][{1}] : {2}",
                    nameof(NewLobbyOfficeListController),
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "Get invited office list success.");

                if ((bool)accountBaseResult.GetResultObject())
                {
                    Debug.LogFormat("[{0}][{1}] : {2}",
                        nameof(NewLobbyOfficeListController),
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        "Office is already in list.");

                    GetOfficeList();
                }
                else
                {
                    CreateAddToListDB();
                }
            }
            else
            {
                Debug.LogFormat("[{0}][{1}] : {2}",
                    nameof(NewLobbyOfficeListController),
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    "Get invited office list fail.");

                GetOfficeList();
            }
        }

        /// <summary>
        /// Opens the add-to-list dialog. The board is created once with scale 5 at the lobby menu
        /// pose. The message is the localized template with LastOfficeOwner formatted into it. The
        /// dialog is initialized inside the Open callback, and OpenCommonMessageMenuEvent carries
        /// the same controller and texts for the other viewer. Add continues to AddOfficeToList.
        /// Not now only closes the dialog: the list is not fetched on that path and LastOfficeToken
        /// stays set.
        /// </summary>
        private void CreateAddToListDB()
        {
            if (dynamicBoardObject == null)
            {
                dynamicBoardObject = Instantiate(
                        VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                dynamicBoardObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                dynamicBoardObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                dynamicBoardObject.transform.localScale = Vector3.one * 5;
            }

            if (commonDailogController == null)
            {
                commonDailogController = dynamicBoardObject.GetComponent<NewLobbyCommonDailogController>();
            }

            var contentMsg = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_PersonalOffice_AddToList"), AppFlowUtils.LastOfficeOwner);
            commonDailogController.Open(() =>
            {
                commonDailogController.InitCommonDialog(
                    "STRING_MessageMenu_Title_PersonalOffice_AddToList",
                    "TBD_Title",
                    "",
                    contentMsg,
                    "STRING_MessageMenu_Btn_Add",
                    "TBD_Add",
                    "STRING_MessageMenu_Btn_NotNow",
                    "TBD_NotNow",
                    OnDBAddBtnClicked,
                    OnDBNotNowBtnClicked);
            });

            commonDailogController.isNotifiedViewer = true;

            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(commonDailogController,
                UpdateText("STRING_MessageMenu_Title_PersonalOffice_AddToList", "TBD_Title"), contentMsg, "",
                CommonMessageDlgCanvasController.DlgType.ConfirmCancel, CommonMessageDlgCanvasController.DlgGoal.None,
                VRMeetingDialogManager.DialogType.ConfirmCancel, "STRING_MessageMenu_Btn_Add",
                "STRING_MessageMenu_Btn_NotNow"));
        }

        /// <summary>
        /// Shows a dialog for the reason of the last forced leave. It uses the same lazy board
        /// setup as CreateAddToListDB.
        /// </summary>
        private void CreateLeaveOfficeReasonListDB()
        {
            if (dynamicBoardObject == null)
            {
                dynamicBoardObject = Instantiate(
                        VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                dynamicBoardObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                dynamicBoardObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                dynamicBoardObject.transform.localScale = Vector3.one * 5;
            }

            if (commonDailogController == null)
            {
                commonDailogController = dynamicBoardObject.GetComponent<NewLobbyCommonDailogController>();
            }

            var dbContentKey = "";
            var dbTitleKey = "";
            // Picks the localization keys. OwnerDisconnectTimeout and a suspend timeout for a
            // non-owner use the resume texts. RoomOwnerLeft and a suspend timeout for the owner
            // use the office-closed texts. Any other reason leaves both keys empty.
            switch (VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason)
            {
                case ForceLeaveRoomReason.OwnerDisconnectTimeout:
                    {
                        dbTitleKey = "STRING_MessageMenu_Title_Attendee_Resume";
                        dbContentKey = "STRING_MessageMenu_Message_Attendee_Resume";
                        break;
                    }
                case ForceLeaveRoomReason.RoomOwnerLeft:
                    {
                        dbTitleKey = "STRING_MessageMenu_Title_PersonalOffice_OfficeClosed";
                        dbContentKey = "STRING_MessageMenu_Message_PersonalOffice_Attendee_OfficeClosed";
                        break;
                    }
                case ForceLeaveRoomReason.SuspendTimeout:
                    {
                        if (AppFlowUtils.IsLastOfficeOwner)
                        {
                            dbTitleKey = "STRING_MessageMenu_Title_PersonalOffice_OfficeClosed";
                            dbContentKey = "STRING_MessageMenu_Message_PersonalOffice_Owner_OfficeClosed";
                        }
                        else
                        {
                            dbTitleKey = "STRING_MessageMenu_Title_Attendee_Resume";
                            dbContentKey = "STRING_MessageMenu_Message_Attendee_Resume";
                        }
                        break;
                    }
            }

            // Only a non-owner after a suspend timeout gets a Retry button. Every other reason
            // gets a single OK button, and both buttons lead into CheckOfficeAddToList.
            if (VRMeetingMultiplayerManager.instance.LastForceLeaveRoomReason == ForceLeaveRoomReason.SuspendTimeout
                && !AppFlowUtils.IsLastOfficeOwner)
            {
                commonDailogController.Open(() =>
                {
                    commonDailogController.InitCommonDialog(
                        dbTitleKey,
                        "TBD_Title",
                        dbContentKey,
                        "TBD_Content",
                        "STRING_MessageMenu_Brn_Retry",
                        "TBD_OK",
                        "",
                        "TBD_Cancel",
                        OnDBRetryButtonClicked,
                        OnDBCancelButtonClicked);
                });

                commonDailogController.isNotifiedViewer = true;

                EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(commonDailogController,
                    UpdateText(dbTitleKey, "TBD_Title"), "", dbContentKey,
                    CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                    CommonMessageDlgCanvasController.DlgGoal.None, VRMeetingDialogManager.DialogType.ConfirmCancel,
                    "STRING_MessageMenu_Brn_Retry", ""));
            }
            else
            {
                commonDailogController.Open(() =>
                {
                    commonDailogController.InitCommonDialog(
                        dbTitleKey,
                        "TBD_Title",
                        dbContentKey,
                        "TBD_Content",
                        "STRING_MessageMenu_Btn_OK",
                        "TBD_Btn",
                        "",
                        "",
                        OnDBLeftOfficeConfirmButtonClicked,
                        null);
                });

                commonDailogController.isNotifiedViewer = true;

                EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(commonDailogController,
                    UpdateText(dbTitleKey, "TBD_Title"), UpdateText(dbContentKey, "TBD_Content"), dbContentKey,
                    CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                    CommonMessageDlgCanvasController.DlgGoal.None, VRMeetingDialogManager.DialogType.Confirm,
                    "STRING_MessageMenu_Btn_OK", ""));
            }
        }

        /// <summary>
        /// Retry rejoins the last office by raising the same confirm event as manual room ID entry,
        /// using the stored office ID and password. That event also dims this panel through
        /// On2DUIConfirmClicked. The two telemetry events record the join as coming from the
        /// agenda.
        /// </summary>
        private void OnDBRetryButtonClicked()
        {
            commonDailogController.Close();
            EventBus.TriggerEvent(
                new UI2DRoomIdPasswordConfirmClickEvent(AppFlowUtils.LastOfficeId, AppFlowUtils.LastOfficePwd));

            EventBus.TriggerEvent(new NewLobbyJoinRoomTelemetry(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda, RoomCategory.General));
            EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda));
        }

        /// <summary>
        /// Cancelling the retry skips the rejoin and goes on to the add-to-list check and the list
        /// reload.
        /// </summary>
        private void OnDBCancelButtonClicked()
        {
            commonDailogController.Close();

            CheckOfficeAddToList();
        }

        /// <summary>
        /// Closing the leave-reason dialog continues the normal loading chain.
        /// </summary>
        private void OnDBLeftOfficeConfirmButtonClicked()
        {
            commonDailogController.Close();

            CheckOfficeAddToList();
        }

        /// <summary>
        /// With no pending token, the list loads directly. Otherwise the service is asked first
        /// whether that office is already listed.
        /// </summary>
        private void CheckOfficeAddToList()
        {
            if (string.IsNullOrEmpty(AppFlowUtils.LastOfficeToken))
            {
                GetOfficeList();
            }
            else
            {
                IsOfficeAddToList(AppFlowUtils.LastOfficeToken);
            }
        }

        /// <summary>
        /// Only closes the dialog. No list request is sent from this path.
        /// </summary>
        private void OnDBNotNowBtnClicked()
        {
            commonDailogController.Close();
        }

        /// <summary>
        /// Closes the dialog before the add request, so its callback reloads the list with no
        /// dialog open.
        /// </summary>
        private void OnDBAddBtnClicked()
        {
            commonDailogController.Close();
            AddOfficeToList();
        }

        #region GetOfficeListAndShowToUI()
        /// <summary>
        /// Stops any running GenerateOfficeList first, so an earlier fetch cannot add rows after
        /// the list is cleared. Then it shows the spinner, moves every shown row from the front of
        /// the list into the pool, empties the editor info, and shrinks the scroll bar.
        /// </summary>
        private void ClearStoredOffice()
        {
            StopAllCoroutines();
            loadingCycle.SetActive(true);
            while (officeItemList.Count != 0)
            {
                officeRoomItem = officeItemList[0];
                officeRoomItem.gameObject.SetActive(false);
                officeItemPool.Add(officeRoomItem);
                officeItemList.RemoveAt(0);
            }
            officeRoomInfo.Clear();
            singleContentRectScrollBarHelper.RefreshScrollBar();
            scrollBarBackground.SetActive(singleContentRectScrollBarHelper.IsScrollBarEnable);
        }

        /// <summary>
        /// Returns the localized text for key, or defaultText when the lookup gives null or an
        /// empty string.
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            var text = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
            return string.IsNullOrEmpty(text) ? defaultText : text;
        }
        #endregion
        #endregion

        #region Button event
        /// <summary>
        /// Copies toggle state i onto row i, then runs the normal delete. The list must be in the
        /// same order as officeItemList.
        /// </summary>
        public void OnViewerModeDeleteBtnClicked(List<bool> toggleList)
        {
            for (int i = 0; i < toggleList.Count; i++)
            {
                officeItemList[i].IsToggle = toggleList[i];
            }
            RemovedSelectedEditOffice();
        }
        /// <summary>
        /// Lets each row check itself against edgeCollider. It runs every frame from Update and
        /// once after each rebuild.
        /// </summary>
        public void OnSliderBarPressed()
        {
            foreach (OfficeItemController tempController in officeItemList)
            {
                tempController.checkBoundary(edgeCollider);
            }
        }

        /// <summary>
        /// Raises the lobby-wide event instead of switching the UI here. The OfficeListEditBtn case
        /// then calls SetEditModeUI(true).
        /// </summary>
        public void OnEditButtonClicked()
        {
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.OfficeListEditBtn, false));
        }

        /// <summary>
        /// Handled by the OfficeListDeleteBtn case, which removes the toggled rows.
        /// </summary>
        public void OnDeleteButtonClicked()
        {
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.OfficeListDeleteBtn, false));
        }

        /// <summary>
        /// Handled by the OfficeListCancelBtn case, which leaves edit mode.
        /// </summary>
        public void OnCancelButtonClicked()
        {
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.OfficeListCancelBtn, false));
        }

        /// <summary>
        /// Reloads the list from the service. ClearStoredOffice shows the spinner while the request
        /// runs.
        /// </summary>
        public void OnRefreshButtonClicked()
        {
            noOfficeInvitation.SetActive(false);
            GetOfficeList();
        }
        #endregion

        #region Get Office List

        #region GetOfficeList
        /// <summary>
        /// Returns the current rows to the pool and requests the invited list. OnOfficeListReceived
        /// either starts the rebuild or shows the empty notice.
        /// </summary>
        private void GetOfficeList()
        {
            noOfficeInvitation.SetActive(false);
            ClearStoredOffice();
            var roomManagementHelper = new WebServiceRoomManagementHelper();
            roomManagementHelper.GetInvitedPersonalOfficeList(OnOfficeListReceived);
        }

        /// <summary>
        /// On success, the rows are built in a coroutine so they can spread across frames. On
        /// failure the spinner stops and the empty-list notice is shown.
        /// </summary>
        private void OnOfficeListReceived(AccountBaseResult accountBaseResult)
        {
            if (accountBaseResult.nResultCode == 1)
            {
                Debug.LogFormat("[{0}][{1}] : {2}",
                nameof(NewLobbyOfficeListController),
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                "Get office list success.");

                StartCoroutine(GenerateOfficeList(accountBaseResult));
            }
            else
            {
                Debug.LogFormat("[{0}][{1}] : {2}",
                nameof(NewLobbyOfficeListController),
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                "Get office list fail.");

                loadingCycle.SetActive(false);
                noOfficeInvitation.SetActive(true);
            }
        }
        #endregion
        #region GenerateOfficeList

        /// <summary>
        /// Swaps the refresh and edit buttons for the cancel and delete buttons, and sets each
        /// row's edit mode. The empty notice is hidden during editing and shows again on exit only
        /// if no rows are left.
        /// </summary>
        private void SetEditModeUI(bool isEditorMode)
        {
            refreshBtnObj.SetActive(!isEditorMode);
            editBtnObj.SetActive(!isEditorMode);
            cancelBtnObj.SetActive(isEditorMode);
            deleteBtnObj.SetActive(isEditorMode);
            foreach (OfficeItemController officeItem in officeItemList)
            {
                officeItem.SetEditModeActive(isEditorMode);
            }

            if (isEditorMode)
            {
                noOfficeInvitation.SetActive(false);
            }
            else
            {
                // if office list was empty after updated, set invitation to true.
                if (officeItemList.Count == 0)
                {
                    noOfficeInvitation.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Removes toggled rows in place and rebuilds the editor info from the rows that stay. The
        /// index only moves forward when a row is kept, because RemoveAt shifts later rows down.
        /// For example, with rows A (checked), B and C (checked): A is removed, B is kept at index
        /// 0, and C is then removed at index 1, leaving only B sent to the editor.
        /// </summary>
        private void RemovedSelectedEditOffice()
        {
            var officeCount = officeItemList.Count;

            var currentCheck = 0;

            officeRoomInfo.Clear();
            while (currentCheck < officeCount)
            {
                if (officeItemList[currentCheck].IsToggle)
                {
                    officeItemPool.Add(officeItemList[currentCheck]);
                    // Calls RemoveOfffice on the row before hiding it. The row is already in the
                    // pool for reuse by then.
                    officeItemList[currentCheck].RemoveOfffice();
                    officeItemList[currentCheck].gameObject.SetActive(false);
                    officeItemList.RemoveAt(currentCheck);
                    officeCount--;
                }
                else
                {
                    var tempInfo = new PersonalOfficeRoomInfo();
                    tempInfo.ownerName = officeItemList[currentCheck].OwnerName;
                    tempInfo.roomId = officeItemList[currentCheck].MeetingId;
                    tempInfo.guestCode = officeItemList[currentCheck].MeetingPassword;
                    tempInfo.token = officeItemList[currentCheck].Token;
                    officeRoomInfo.Add(tempInfo);
                    currentCheck++;
                }
            }
            // Send to editor
            EventBus.TriggerEvent(new PersonalOfficeListUpdateEvent(officeRoomInfo));

        }

        /// <summary>
        /// Waits one frame before reading the result, then sorts the rooms in ascending order by
        /// creator. An empty result shows the notice and sends an empty list to the editor.
        /// Otherwise one row is filled per frame, the full info is sent to the editor, and the
        /// content is sized from the prefab's preferred height.
        /// </summary>
        private IEnumerator GenerateOfficeList(AccountBaseResult accountBaseResult)
        {
            yield return null;
            var tempRoomList = (List<MeetingRoomInfo>)accountBaseResult.GetResultObject();
            tempRoomList.Sort((a, b) => a.creator.CompareTo(b.creator));
            if (tempRoomList.Count == 0)
            {
                Debug.LogFormat("[{0}][{1}] : {2}",
                    nameof(NewLobbyOfficeListController),
                    nameof(GenerateOfficeList),
                    "Office list is empty.");

                loadingCycle.SetActive(false);
                noOfficeInvitation.SetActive(true);
                officeRoomInfo.Clear();
                // Send to editor
                EventBus.TriggerEvent(new PersonalOfficeListUpdateEvent(officeRoomInfo));
            }
            else
            {
                var officeItemPrefab = VRMeetingPrefabManager.instance.NewLobbyMenuPrefabsCategory.officeItemPrefab;

                foreach (var item in tempRoomList)
                {
                    yield return null;
                    OfficeItemController tempOfficeRoomItem = null;
                    // With an empty pool, a row is created under the list root, flattened to local
                    // z 0 and pushed into the pool. The row is always taken from the front of the
                    // pool, so new rows and reused rows go through the same path.
                    if (officeItemPool.Count <= 0)
                    {
                        var tempObject = Instantiate(officeItemPrefab, officeListRoot.transform);
                        tempObject.transform.localPosition = new Vector3(tempObject.transform.localPosition.x, tempObject.transform.localPosition.y, 0);
                        tempOfficeRoomItem = tempObject.GetComponent<OfficeItemController>();
                        officeItemPool.Add(tempOfficeRoomItem);
                    }
                    tempOfficeRoomItem = officeItemPool[0];
                    officeItemPool.RemoveAt(0);
                    tempOfficeRoomItem.gameObject.SetActive(true);
                    // Runs the boundary check before the row is filled, so a row appearing outside
                    // the visible area is handled at once.
                    tempOfficeRoomItem.checkBoundary(edgeCollider);
                    tempOfficeRoomItem.SetMeetingInfo(item.roomId, item.partCode, item.token, item.ownerName);

                    officeItemList.Add(tempOfficeRoomItem);

                    // Prepare info for editor
                    var tempInfo = new PersonalOfficeRoomInfo();
                    tempInfo.ownerName = item.ownerName;
                    tempInfo.roomId = item.roomId;
                    tempInfo.guestCode = item.partCode;
                    tempInfo.token = item.token;
                    officeRoomInfo.Add(tempInfo);
                }

                // Send to editor
                EventBus.TriggerEvent(new PersonalOfficeListUpdateEvent(officeRoomInfo));

                loadingCycle.SetActive(false);

                // The row height comes from the prefab's LayoutElement rather than a live row, so
                // every cell counts as the same preferred height.
                var currentLayoutElement = officeItemPrefab.GetComponent<LayoutElement>();
                RefreshRoomListView(officeItemList.Count, currentLayoutElement.preferredHeight);
                singleContentRectScrollBarHelper.RefreshScrollBar();
                scrollBarBackground.SetActive(singleContentRectScrollBarHelper.IsScrollBarEnable);

                // Check the module when regenerate.
                OnSliderBarPressed();
            }
        }
        #endregion

        #endregion

    }

}
