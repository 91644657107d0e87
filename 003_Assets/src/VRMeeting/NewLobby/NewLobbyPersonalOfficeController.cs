/*
 * Keeps the lobby's personal office button in step with other lobby actions and joins the user's
 * own office on request. Lobby button events and the room-ID and recurrent-meeting confirm events
 * dim, disable, hide or restore the button. A successful room join hides the button unless the
 * personal space prepage is open. Joining raises SelfOfficeBtnClicked, fetches the office list for
 * the user's country code, takes the entry whose customScene matches the join manager's personal
 * office scene, syncs its owner name, and raises a recurrent-meeting confirm for that room. A
 * failed fetch or a missing match opens a retry/cancel dialog.
 */
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby.Events.UI;

namespace VRMeeting.NewLobby
{
    public class NewLobbyPersonalOfficeController : NewLobbyBaseController
    {
        [SerializeField] private GameObject personalOfficeRoot;
        [SerializeField] private CanvasGroup personalOfficeCanvasGroup;
        [SerializeField] private InteractButton personalOfficeBtn;
        /// <summary>
        /// Set when the personal space prepage opens (LobbyPersonalSpaceBtn) and cleared when it is
        /// cancelled. While it is true, OnJoinRoomComplete leaves the button root visible.
        /// </summary>
        private bool isInPersonalOfficePrepagePage = false;

        /// <summary>
        /// Created once by OpenDB and reused on later failures, together with the
        /// commonDailogController read from it.
        /// </summary>
        private GameObject dynamicBoardObject;
        private NewLobbyCommonDailogController commonDailogController;

        protected override void OnEnabled()
        {
            // Each subscription here has a matching StopListeningEvent in OnDisabled. Adding one
            // without the other would leave a handler on the bus after this object is disabled.
            EventBus.StartListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnJoinRoomComplete);
            EventBus.StartListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StartListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
        }

        

        protected override void OnDisabled()
        {
            EventBus.StopListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnJoinRoomComplete);
            EventBus.StopListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StopListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
        }

        /// <summary>
        /// Dimmed means alpha 0.5 with the button disabled; restored means alpha 1 with the button
        /// enabled. Cases that only hide the root leave alpha and the enabled state as they were.
        /// </summary>
        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.LoginRoomBtn:
                    // The event's status flag decides the state: true restores the button, false
                    // dims it.
                    if (theEvent.currentBtnStatus)
                    {
                        personalOfficeCanvasGroup.alpha = 1f;
                        personalOfficeBtn.SetBtnEnable(true);
                    }
                    else
                    {
                        personalOfficeCanvasGroup.alpha = 0.5f;
                        personalOfficeBtn.SetBtnEnable(false);
                    }
                    break;
                case NewLobbyLandingBtnType.StartMeetingBtn:
                case NewLobbyLandingBtnType.CreateMeetingStartDateBtn:
                case NewLobbyLandingBtnType.UpsellBtn:
                    break;
                // Hides the button and marks the prepage as open, so a join that completes while
                // the prepage is shown does not touch the root.
                case NewLobbyLandingBtnType.LobbyPersonalSpaceBtn:
                    personalOfficeRoot.SetActive(false);
                    isInPersonalOfficePrepagePage = true;
                    break;
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                case NewLobbyLandingBtnType.CreateMeetingCancelBtn:
                case NewLobbyLandingBtnType.RecurrentDevBtn:
                    personalOfficeRoot.SetActive(true);
                    personalOfficeCanvasGroup.alpha = 1f;
                    personalOfficeBtn.SetBtnEnable(true);
                    break;
                // This is the only case that clears the prepage flag; the other restoring cases
                // leave it as it is.
                case NewLobbyLandingBtnType.CancelSelectPersonalSpaceBtn:
                    personalOfficeRoot.SetActive(true);
                    isInPersonalOfficePrepagePage = false;
                    personalOfficeCanvasGroup.alpha = 1f;
                    personalOfficeBtn.SetBtnEnable(true);
                    break;
                case NewLobbyLandingBtnType.EnterPersonalSpaceBtn:
                    break;
                case NewLobbyLandingBtnType.CreateMeetingBtn:
                    personalOfficeRoot.SetActive(false);
                    break;
                // OnJoinPersonalOfficeBtnClicked raises this button type itself, so the button is
                // dimmed while the office list request runs.
                case NewLobbyLandingBtnType.SelfOfficeBtnClicked:
                    personalOfficeCanvasGroup.alpha = 0.5f;
                    personalOfficeBtn.SetBtnEnable(false);
                    break;
                // OnCancelBtnClicked raises this button type after a failed join, which makes the
                // button usable again.
                case NewLobbyLandingBtnType.JoinOfficeFailDBCancelBtn:
                    personalOfficeCanvasGroup.alpha = 1f;
                    personalOfficeBtn.SetBtnEnable(true);
                    break;
                case NewLobbyLandingBtnType.OfficeListEditBtn:
                    personalOfficeCanvasGroup.alpha = 0.5f;
                    personalOfficeBtn.SetBtnEnable(false);
                    break;
                case NewLobbyLandingBtnType.OfficeListDeleteBtn:
                    break;
                case NewLobbyLandingBtnType.OfficeListCancelBtn:
                    personalOfficeCanvasGroup.alpha = 1f;
                    personalOfficeBtn.SetBtnEnable(true);
                    break;
                default:
                    break;
            }
        }

        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
            personalOfficeCanvasGroup.alpha = 1f;
            personalOfficeRoot.SetActive(true);
            personalOfficeBtn.SetBtnEnable(true);

            // A forced join happens only while WaitState has not yet been visited; after that the
            // flags are ignored here and only the list fetch runs. The early return skips
            // GetSelfPersonalOffice because the join path fetches the list and syncs the owner
            // name itself.
            if (ExtendArgumentUtils.BForceJoinPersonalSpace || ExtendArgumentUtils.BForceJoinPersonalSpaceASAP)
            {
                if (!VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitState))
                {
                    OnJoinPersonalOfficeBtnClicked();
                    return;
                }
            }
            GetSelfPersonalOffice();
        }

        private void On2DUIConfirmClicked(UI2DRoomIdPasswordConfirmClickEvent nowEvent)
        {
            personalOfficeCanvasGroup.alpha = 0.5f;
            personalOfficeBtn.SetBtnEnable(false);
        }

        /// <summary>
        /// JoinSelfPersonalOffice raises this same event type, so joining one's own office goes
        /// through this dimming as well.
        /// </summary>
        private void OnRecurrentMeetingConfirmClicked(RecurrentMeetingClickedConfirmEvent nowEvent)
        {
            personalOfficeCanvasGroup.alpha = 0.5f;
            personalOfficeBtn.SetBtnEnable(false);
        }

        /// <summary>
        /// Only a successful join hides the root; a failed join leaves the button state unchanged.
        /// </summary>
        private void OnJoinRoomComplete(NewLobbyJoinRoomCompleteEvent theEvent)
        {
            // If in personal space prepage, we won't hode the personal space btn.
            if (isInPersonalOfficePrepagePage)
            {
                return;
            }
            if (theEvent.isSuccess)
            {
                personalOfficeRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Fetches the list without joining, so the office owner name is kept current when the
        /// lobby UI is first set up.
        /// </summary>
        private void GetSelfPersonalOffice()
        {
            WebServiceRoomManagementHelper service = new WebServiceRoomManagementHelper();
            service.GetPersonalOfficeList(VRMeetingDataManager.instance.IPData.CountryCode, OnGetSelfOfficeWithoutDB);
        }

        private void OnGetSelfOfficeWithoutDB(AccountBaseResult accountBaseResult)
        {
            // A result code of 1 means success. Any other code is only logged here and no dialog
            // opens, unlike in OnGetSelfPersonalOffice.
            if (accountBaseResult.nResultCode != 1)
            {
                Debug.LogError($"[NewLobbyMeetingListController] Fail Download MeetingList, Error code is {accountBaseResult.nResultCode}");
                return;
            }

            // A null list counts as no office found. The first entry whose customScene equals
            // PersonalOfficeCustomScene is taken, and any later matches are skipped.
            List<MeetingRoomInfo> listTokenResult = (List<MeetingRoomInfo>)accountBaseResult.GetResultObject();
            MeetingRoomInfo selfOffice = null;
            if (listTokenResult != null)
            {
                for (int i = 0; i < listTokenResult.Count; i++)
                {
                    if (listTokenResult[i].customScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene)
                    {
                        selfOffice = listTokenResult[i];
                        Debug.Log($"[NewLobbyMeetingListController] Got personal office, token : {SyncStringUtils.GetHideString(selfOffice.token, 1)}, custom scene : {selfOffice.customScene}");
                        break;
                    }
                }
            }
            if (selfOffice == null)
            {
                Debug.LogError("[NewLobbyMeetingListController] There's no personal office info found");
                return;
            }
            UpdateOfficeRoomOwner(selfOffice);
        }

        private void GetAndJoinSelfPersonalOffice()
        {
            WebServiceRoomManagementHelper service = new WebServiceRoomManagementHelper();
            service.GetPersonalOfficeList(VRMeetingDataManager.instance.IPData.CountryCode, OnGetSelfPersonalOffice);
        }

        private void OnGetSelfPersonalOffice(AccountBaseResult accountBaseResult)
        {
            // Uses the same lookup as OnGetSelfOfficeWithoutDB, but both failure cases open the
            // retry dialog instead of only logging.
            if (accountBaseResult.nResultCode != 1)
            {
                Debug.LogError($"[NewLobbyMeetingListController] Fail Download MeetingList, Error code is {accountBaseResult.nResultCode}");
                // If error, Open DB
                OpenDB();
                return;
            }
            List<MeetingRoomInfo> listTokenResult = (List<MeetingRoomInfo>)accountBaseResult.GetResultObject();
            MeetingRoomInfo selfOffice = null;
            if (listTokenResult != null)
            {
                for (int i = 0; i < listTokenResult.Count; i++)
                {
                    if (listTokenResult[i].customScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene)
                    {
                        selfOffice = listTokenResult[i];
                        Debug.Log($"[NewLobbyMeetingListController] Got personal office, token : {SyncStringUtils.GetHideString(selfOffice.token, 1)}, custom scene : {selfOffice.customScene}");
                        break;
                    }
                }
            }
            if (selfOffice == null)
            {
                Debug.LogError("[NewLobbyMeetingListController] There's no personal office found");
                OpenDB();
                return;
            }

            // The owner name update is requested first, and the join is then raised without
            // waiting for the update's reply.
            UpdateOfficeRoomOwner(selfOffice);
            JoinSelfPersonalOffice(selfOffice);
        }

        private void JoinSelfPersonalOffice(MeetingRoomInfo rt)
        {
            // The office's room ID, host code and token are carried on the recurrent-meeting
            // confirm event, which serves as the join request.
            EventBus.TriggerEvent(new RecurrentMeetingClickedConfirmEvent(rt.roomId, rt.hostCode, rt.token));
        }

        private void UpdateOfficeRoomOwner(MeetingRoomInfo rt)
        {
            // The comparison is case-sensitive. A stored owner "alice" against the profile name
            // "Alice" still sends an update; equal names send nothing.
            if (!VRMeetingDataManager.instance.UsersData.Me.Profile.Name.Equals(rt.ownerName))
            {
                var service = new WebServiceRoomManagementHelper();
                service.UpdateRoomOwnerName(VRMeetingDataManager.instance.UsersData.Me.Profile.Name, rt.token, OnUpdateOfficeOwner);
            }
        }

        /// <summary>
        /// The reply only affects logging; a failure does not stop or undo a join that has already
        /// been raised.
        /// </summary>
        private void OnUpdateOfficeOwner(AccountBaseResult accountBaseResult)
        {
            if (accountBaseResult.nResultCode != 1)
            {
                Debug.LogError($"[NewLobbyMeetingListController][{nameof(OnUpdateOfficeOwner)}] Fail update owner name, Error code is {accountBaseResult.nResultCode}");
                return;
            }

            Debug.Log($"[NewLobbyMeetingListController][{nameof(OnUpdateOfficeOwner)}] Update owner name as {SyncStringUtils.GetHideString(VRMeetingDataManager.instance.UsersData.Me.Profile.Name, 1)}");
        }

        private void OpenDB()
        {
            // The board and its controller are created on the first failure and cached, so later
            // failures reopen the same board.
            if (null == dynamicBoardObject)
            {
                dynamicBoardObject = Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                dynamicBoardObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                dynamicBoardObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                dynamicBoardObject.transform.localScale = Vector3.one * 5f;
            }

            if (null == commonDailogController)
            {
                commonDailogController = dynamicBoardObject.GetComponent<NewLobbyCommonDailogController>();
            }
            // The dialog text is set inside the Open callback from key/default pairs rather than
            // from pre-localized strings.
            commonDailogController.Open(delegate
            {
                commonDailogController.InitCommonDialog("STRING_PersonalOffice_EnterFail_Title",
                    "Server failed",
                    "STRING_ErrorHandling_Network_Exception",
                    "Network error",
                    "STRING_DownloadAssets_Retry_Btn",
                    "Retry",
                    "STRING_MessageMenu_Btn_Cancel",
                    "Cancel",
                    OnRetryBtnClicked, OnCancelBtnClicked);
            });
            commonDailogController.isNotifiedViewer = true;

            // Also announces the dialog on the bus as a confirm/cancel type, with the title and
            // message already localized plus the raw keys. The "TBD_" texts appear only when those
            // keys have no localized value.
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                commonDailogController,
                UpdateText("STRING_PersonalOffice_EnterFail_Title", "TBD_Title"),
                UpdateText("STRING_ErrorHandling_Network_Exception", "TBD_Message"),
                "STRING_ErrorHandling_Network_Exception",
                VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgGoal.None,
                VRMeeting.Dialog.VRMeetingDialogManager.DialogType.ConfirmCancel,
                "STRING_DownloadAssets_Retry_Btn",
                "STRING_MessageMenu_Btn_Cancel"));
        }

        /// <summary>
        /// Closes the dialog first, then reruns the full join, which dims the button and fetches
        /// the list again. A second failure reopens the same cached dialog.
        /// </summary>
        private void OnRetryBtnClicked()
        {
            commonDailogController.Close();
            OnJoinPersonalOfficeBtnClicked();
        }

        /// <summary>
        /// The JoinOfficeFailDBCancelBtn event brings the button back through the matching case in
        /// OnNewlobbyBtnClicked.
        /// </summary>
        private void OnCancelBtnClicked()
        {
            commonDailogController.Close();
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.JoinOfficeFailDBCancelBtn, false));
        }


        #region Language

        private string UpdateText(string key, string defaultText)
        {
            var localizedText = LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(localizedText))
            {
                return defaultText;
            }
            return localizedText;
        }

        #endregion

        /// <summary>
        /// Public entry point for the office button click. The forced join at initial UI and the
        /// Retry button also call it.
        /// </summary>
        public void OnJoinPersonalOfficeBtnClicked()
        {
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.SelfOfficeBtnClicked, false));
            GetAndJoinSelfPersonalOffice();
        }
    }
}
