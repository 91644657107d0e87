/*
 * Drives a room-settings panel that lets the user pick a shared table size, preview and then share
 * or unshare that table, clear the room's content through a web request, and switch the room's
 * permanent flag. A local shareState (Normal, Preview, Shared, Disabled) changes only when table
 * events arrive on the EventBus. Click handlers just post request events and lock the UI with a
 * blocker until a reply clears it. Initialize stores the role flags before it activates the
 * object, so the OnEnable it may trigger builds the menu from them. A 30-entry seat list follows
 * occupy and release events.
 */
using CommonComponent;
using VRMeeting.Dialog;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRMeeting.Table;
using VRMeeting.Events.TableEvents;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.NORVATEC.UI.Panel
{
    public class NORVATECPanelRoomSettingController : MonoBehaviour
    {
        /// <summary>
        /// View that every visual change goes through; the controller never touches UI elements
        /// directly.
        /// </summary>
        [SerializeField]
        private NORVATECPanelRoomSettingView panelView;

        /// <summary>
        /// Fallback selection kept when the current table data reports None for shape or size.
        /// </summary>
        private TableShape selectedTableShape = TableShape.Universal;
        private TableSize selectedTableSize = TableSize.Small;

        /// <summary>
        /// Local copy of the share button state. It decides which share/unshare clicks are accepted
        /// and whether SetBlockerEnable gives the table options back.
        /// </summary>
        private ShareState shareState;
        /// <summary>
        /// Occupant ids indexed by seat index; rebuilt with totalSeatNum fresh entries on every
        /// enable.
        /// </summary>
        private System.Collections.Generic.List<Seat> seats = new System.Collections.Generic.List<Seat>();
        /// <summary>
        /// ResetSeats indexes 0 to 29 directly, so it relies on seats holding at least this many
        /// entries.
        /// </summary>
        private readonly int totalSeatNum = 30;

        /// <summary>
        /// False for a custom-shape, custom-size table or for a user without sharing rights; every
        /// table control path checks it.
        /// </summary>
        private bool useShareTable = true;
        /// <summary>
        /// Kept from Initialize so SetBtnEnable can never enable the settings button for a user who
        /// is neither host nor at home.
        /// </summary>
        private bool meIsHostOrInMyHome = false;

        void OnEnable()
        {
            Debug.Log("[NORVATECPanelRoomSettingController][OnEnable]");
            EventBus.StartListeningEvent<PreviewTableEvent>(OnReceivePreviewTableEvent);
            EventBus.StartListeningEvent<ShareTableEvent>(OnReceiveShareTableEvent);
            EventBus.StartListeningEvent<CloseTableEvent>(OnReceiveCloseTableEvent);
            EventBus.StartListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            EventBus.StartListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);
            EventBus.StartListeningEvent<RequestShareTableFailEvent>(OnRequestShareTableFail);
            
            // Seats are built before the menu because InitializeMenu copies occupants into
            // existing entries by index and ignores any index past seats.Count.
            InitializeSeats();
            InitializeMenu();
            Debug.Log("[NORVATECPanelRoomSettingController][OnEnable] permanentPublicWindows : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows);
            // The toggle shows the opposite action: a permanent room offers the turn-off button,
            // and a non-permanent room offers the turn-on button.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows)
            {
                panelView.SwitchToTurnOffPermanentBtn();
            }
            else
            {
                panelView.SwitchToTurnOnPermanentBtn();
            }
        }

        void OnDisable()
        {
            Debug.Log("[NORVATECPanelRoomSettingController][OnDisable]");
            EventBus.StopListeningEvent<PreviewTableEvent>(OnReceivePreviewTableEvent);
            EventBus.StopListeningEvent<ShareTableEvent>(OnReceiveShareTableEvent);
            EventBus.StopListeningEvent<CloseTableEvent>(OnReceiveCloseTableEvent);
            EventBus.StopListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            EventBus.StopListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);
            EventBus.StopListeningEvent<RequestShareTableFailEvent>(OnRequestShareTableFail);
            // A table that exists but is not shared is only this panel's preview, so it is closed
            // when the panel goes away.
            if (!TableDevice.IsTableSharing && TableDevice.IsTableExisting) {
                RequestCloseTable();
            }
        }

        /// <summary>
        /// Syncs the size selection, share state and seat occupants with
        /// TableDevice.CurrentTableData. It may also request a preview when no table exists yet.
        /// </summary>
        private void InitializeMenu()
        {
            panelView.InitializeMenu();

            if (useShareTable)
            {
                TableData tableData = TableDevice.CurrentTableData;
                Debug.Log("[NORVATECPanelRoomSettingController::InitializeMenu] tableData.tableShape: " + tableData.tableShape);
                Debug.Log("[NORVATECPanelRoomSettingController::InitializeMenu] tableData.tableSize: " + tableData.tableSize);
                // Example: data with shape None and size Large keeps shape Universal and sets the
                // size to Large.
                selectedTableShape = (tableData.tableShape == TableShape.None)? selectedTableShape: tableData.tableShape;
                selectedTableSize = (tableData.tableSize == TableSize.None)? selectedTableSize: tableData.tableSize;

                // SelectTableShape stores only Universal; any other shape logs an error and keeps
                // the previous value.
                SelectTableShape(selectedTableShape);
                SelectTableSize(selectedTableSize);

                // Three outcomes: the local user owns the shared table (Shared), someone else
                // shares it (Disabled, plus a message naming the owner), or nothing is shared
                // (Normal).
                if (TableDevice.IsTableSharing) {
                    if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == tableData.ownerId) {
                        shareState = ShareState.Shared;
                        panelView.SetShareBtnState(shareState);
                        panelView.HideOtherIsSharingMsg();
                    } else {
                        shareState = ShareState.Disabled;
                        panelView.SetShareBtnState(shareState);
                        ShowOtherIsSharingMsgById(tableData.ownerId);
                    }
                } else {
                    shareState = ShareState.Normal;
                    panelView.SetShareBtnState(shareState);
                    panelView.HideOtherIsSharingMsg();
                }

                // While any table is shared, the size buttons stay locked, whoever owns it.
                if (TableDevice.IsTableSharing) {
                    panelView.DisableAllTableOptions();
                }

                // With no table in the scene, a preview of the current selection is requested. The
                // PreviewTableEvent reply then moves the state to Preview.
                if (!TableDevice.IsTableExisting) {
                    RequestPreviewTable();
                }

               
                // Occupant ids are copied position by position; entries beyond the local 30 seats
                // are dropped.
                if (tableData.seatsList != null)
                {
                    for (int n = 0; n < tableData.seatsList.Count; ++n)
                    {
                        if ( n < seats.Count)
                        {
                            seats[n].occupiedUserId = tableData.seatsList[n].occupiedUserId;
                        }

                    }
                }
            }
            else
            {
                // Without table sharing, the share button and size options are all locked and no
                // owner message is shown.
                shareState = ShareState.Disabled;
                panelView.SetShareBtnState(shareState);
                panelView.DisableAllTableOptions();
                panelView.HideOtherIsSharingMsg();
            }
        }

        /// <summary>
        /// Clears and refills the list with new Seat objects, so occupants from an earlier enable
        /// do not carry over.
        /// </summary>
        private void InitializeSeats()
        {
            seats.Clear();
            for (int i = 0; i < totalSeatNum; i++)
            {
                seats.Add(new Seat());
            }
        }

        /// <summary>
        /// Clears the occupants but keeps the same Seat objects.
        /// </summary>
        private void ResetSeats()
        {
            for (int i = 0; i < totalSeatNum; i++)
            {
                seats[i].occupiedUserId = string.Empty;
            }
        }

        /// <summary>
        /// Only Universal is accepted. Unlike SelectTableSize, it does not update the view.
        /// </summary>
        private void SelectTableShape(TableShape shape)
        {
            if (shape == TableShape.Universal) {
                selectedTableShape = TableShape.Universal;
            }
            else {
                Debug.LogError("[NORVATECPanelRoomSettingController::SelectTableShape] No such table shape defined: " + shape);
            }
        }

        /// <summary>
        /// None is ignored silently and the current size stays. The four known sizes are stored and
        /// highlighted, and any other value only logs an error.
        /// </summary>
        private void SelectTableSize(TableSize size)
        {
            if (size == TableSize.None)
            {
                return;
            }
            else if (size == TableSize.Small || size == TableSize.Medium || size == TableSize.Large || size == TableSize.Auditorium)
            {
                selectedTableSize = size;
                panelView.HighlightTableButton(selectedTableSize);
            }
            else
            {
                Debug.LogError("[NORVATECPanelRoomSettingController::SelectTableSize] No such table size defined: " + size);
            }
        }

        /// <summary>
        /// Sets the role flags, activates the object and configures which sections are visible. The
        /// panel itself is left closed.
        /// </summary>
        public void Initialize(bool isHostOrInMyHome, bool isPersonalOffice)
        {
            meIsHostOrInMyHome = isHostOrInMyHome;
            TableData tableData = TableDevice.CurrentTableData;
            // A custom shape combined with a custom size means no table can be shared, whatever
            // the user's role. Otherwise sharing needs host or home status outside a personal
            // office.
            if (tableData != null && tableData.tableShape == TableShape.Custom && tableData.tableSize == TableSize.Custom)
            {
                useShareTable = false;
                Debug.Log("[NORVATECPanelRoomSettingController::InitializeMenu] No table for sharing");
            }
            else
            {
                useShareTable = meIsHostOrInMyHome && !isPersonalOffice;
                Debug.Log("[NORVATECPanelRoomSettingController::InitializeMenu] useShareTable: " + useShareTable);
            }

            // Activation comes after the flags are set, so an OnEnable it triggers reads the new
            // values.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            
            // The settings button is both visible and clickable only for a host or a user at home.
            panelView.SetSettingBtnActive(isHostOrInMyHome);
            panelView.SetSettingBtnEnable(isHostOrInMyHome);

            if (isPersonalOffice)
            {
                //开关永久性会议室
                Debug.Log("[NORVATECPanelRoomSettingController::Initialize] client is in personal office");
                // In a personal office both the permanent-room toggle and the table settings are
                // hidden.
                panelView.SetPermanentSettingActive(false);
                panelView.SetTableSettingActive(false);

            }
            else if(SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                // Only the signed-in room creator gets the permanent-room toggle. Other clients
                // outside a personal office still see the table settings.
                Debug.Log("[NORVATECPanelRoomSettingController::Initialize] client is room creator");
                panelView.SetPermanentSettingActive(true);
                panelView.SetTableSettingActive(true);
            }
            else
            {
                Debug.Log("[NORVATECPanelRoomSettingController::Initialize] client is not room creator");
                panelView.SetPermanentSettingActive(false);
                panelView.SetTableSettingActive(true);
            }

            // The panel starts closed and opens through OnOpenSettingPanelBtnClick.
            panelView.ClosePanel();
        }

        public void SetBtnEnable(bool isEnable)
        {
            // Callers can disable the button but cannot enable it for a non-host, because the
            // stored flag is ANDed in.
            panelView.SetSettingBtnEnable(isEnable && meIsHostOrInMyHome);
        }

        public void UnAssignedCoHost()
        {
            TableData tableData = TableDevice.CurrentTableData;
            // The table is closed only when the local user owns it; otherwise the call does
            // nothing.
            if (tableData != null && VRMeetingDataManager.instance.UsersData.Me.Profile.Id == tableData.ownerId)
            {
                RequestCloseTable();
            }
        }

        /// <summary>
        /// While a request is pending, this shows an overlay, disables Clear Room and locks the
        /// table options. On release the options come back only if sharing is in use and the state
        /// is Normal or Preview. Shared and Disabled keep them locked, matching InitializeMenu.
        /// </summary>
        void SetBlockerEnable(bool isEnable)
        {
            panelView.SetOverlayActive(isEnable);
            panelView.SetClearRoomBtnEnable(!isEnable);

            if (isEnable)
            {
                panelView.DisableAllTableOptions();
            }
            else
            {
                if (useShareTable) {
                    if (shareState != ShareState.Disabled && shareState != ShareState.Shared) {
                        panelView.EnableAllTableOptions();
                    }
                }
            }
        }

        private void RequestPreviewTable()
        {
            string meId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Uses the current selection; the reply arrives as PreviewTableEvent.
            EventBus.TriggerEvent(new RequestPreviewTableEvent(selectedTableShape, selectedTableSize, meId));
        }

        private void RequestCloseTable()
        {
            // The share button stays disabled until CloseTableEvent sets the state back to Normal.
            panelView.SetShareBtnState(ShareState.Disabled);
            EventBus.TriggerEvent(new RequestCloseTableEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id));
        }

        private void RequestShareTable()
        {
            // The button stays disabled until a ShareTableEvent or RequestShareTableFailEvent
            // arrives.
            panelView.SetShareBtnState(ShareState.Disabled);
            string meId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            EventBus.TriggerEvent(new RequestShareTableEvent(selectedTableShape, selectedTableSize, meId, false));
            // Telemetry is sent as soon as the request is posted, before its outcome is known.
            SendShareTableTelemetryEvent(selectedTableSize);
        }

        private void SendShareTableTelemetryEvent(TableSize tableSize)
        {
            string strTableType = string.Empty;
            // Maps the size to a short label. An unsupported size logs an error and sends no
            // telemetry.
            switch (tableSize)
            {
                case TableSize.Small:
                    strTableType = "S"; break;
                case TableSize.Medium:
                    strTableType = "M"; break;
                case TableSize.Large:
                    strTableType = "L"; break;
                case TableSize.Auditorium:
                    strTableType = "Aud"; break;
                default:
                    Debug.LogError("UnSupport table size:" + selectedTableSize.ToString()); return;
            }
            EventBus.TriggerEvent(new TelemetryHostControlEvent("Share table", strTableType));
        }

        private void ShowOtherIsSharingMsgById(string ownerId)
        {
            string ownerName;
            // If the owner's name cannot be found, no message is shown and the current message is
            // left as it is.
            if (MenuUtil.GetUserNameById(ownerId, out ownerName)) {
                panelView.ShowOtherIsSharingMsg(ownerName);
            }
        }


        #region Pop Up Panel//常規面板
        public void OnOpenSettingPanelBtnClick()
        {
            panelView.OpenPanel();
            // Opening and closing the panel each raise a popup dialog event for other listeners.
            EventBus.TriggerEvent(new Events.HostControl.NORVATECHostControlOpenPopupDialogEvent());
        }

        public void OnCloseSettingPanelBtnClick()
        {
            panelView.ClosePanel();
            EventBus.TriggerEvent(new Events.HostControl.NORVATECHostControlClosePopupDialogEvent());
        }
        #endregion

        #region TableMenu//選會議桌
        public void OnSmallButtonClicked()
        {
            // Each size button goes through PreviewTable with its own size.
            PreviewTable(TableSize.Small);
        }

        public void OnMediumButtonClicked()
        {
            PreviewTable(TableSize.Medium);
        }

        public void OnLargeButtonClicked()
        {
            PreviewTable(TableSize.Large);
        }

        public void OnAuditoriumButtonClicked()
        {
            PreviewTable(TableSize.Auditorium);
        }

        /// <summary>
        /// Changing the size closes the current table rather than previewing directly. The
        /// CloseTableEvent handler then requests a preview of the new selection. Example: with a
        /// Small preview, clicking Large selects Large and closes the table. The close reply sets
        /// Normal and requests a Universal/Large preview, and the preview reply sets Preview.
        /// </summary>
        private void PreviewTable(TableSize size)
        {
            SelectTableSize(size);

            RequestCloseTable();
        }

        public void OnShareTableButtonClicked()
        {
            // Sharing is accepted only from Preview. The blocker stays up until ShareTableEvent or
            // RequestShareTableFailEvent releases it.
            if (shareState == ShareState.Preview) {
                SetBlockerEnable(true);

                RequestShareTable();
            }
            else {
                Debug.LogError("[OnShareTableButtonClicked] Current state not allowed to click sharing button: " + shareState);
            }

        }

        public void OnUnshareTableButtonClicked()
        {
            // Unsharing is accepted only from Shared. The CloseTableEvent reply releases the
            // blocker and starts a new preview.
            if (shareState == ShareState.Shared) {
                SetBlockerEnable(true);

                RequestCloseTable();
            }
            else {
                Debug.LogError("[OnUnshareTableButtonClicked] Current state not allowed to click unsharing button: " + shareState);
            }
        }
        #endregion

        #region Clear Room//清空房間鈕
        public void OnClearRoomButtonClicked()
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnClearRoomButtonClicked]");

            // The share button and the blocker are locked before the dialog opens. Cancel, request
            // success or request error ends the lock.
            panelView.SetShareBtnState(ShareState.Disabled);
            SetBlockerEnable(true);

            // Only confirming sends the clear request; cancelling just unlocks.
            VRMeetingDialogManager.instance.OpenDialog(
                "ClearRoom",
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ConfirmCancel,
                "STRING_MessageMenu_Title_CleanRoom",
                "STRING_MessageMenu_Message_CleanRoom",
                "STRING_MessageMenu_Btn_OK",
                "STRING_MessageMenu_Btn_Cancel",
                new System.Action(OnCleanRoomConfirmed),
                new System.Action(OnCleanRoomCanceled));
            EventBus.TriggerEvent(new CleanRoomDialogOpenedEvent());
        }

        private void OnCleanRoomConfirmed()
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnCleanRoomConfirmed]");

            EventBus.TriggerEvent(new TelemetryHostControlEvent("Clean room", ""));
            // The request is identified by the current room's id and token.
            var webService = new VrMeetingWebServiceHelper();
            RetrieveContentRoomData data = new RetrieveContentRoomData();
            data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            webService.ClearContentRoomDataRequest(data, OnClearContentRequestComplete, OnClearContentRequestError);

            // This event is raised right after the request is sent, without waiting for its
            // result.
            EventBus.TriggerEvent(new MenuItemSelectEvent());
        }

        private void OnCleanRoomCanceled()
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnCleanRoomCanceled]");
            // The click set the button to Disabled without changing shareState, so the stored
            // state puts it back.
            panelView.SetShareBtnState(shareState);
            SetBlockerEnable(false);
        }

        /// <summary>
        /// After a successful clear, connected clients broadcast clear-all and offline clients
        /// clear only locally. Both are skipped when no multiplayer manager exists. Completion is
        /// then announced and the blocker released.
        /// </summary>
        void
        OnClearContentRequestComplete(RequestRoomDataEvent inData)
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnClearContentRequestComplete]");
            if (VRMeetingMultiplayerManager.instance)
            {
                if (VRMeetingMultiplayerManager.instance.IsConnected())
                {
                    Debug.Log("[NORVATECPanelRoomSettingController::OnClearContentRequestComplete] IsConnected");
                    VRMeetingMultiplayerManager.instance.SendClearAllMessage();
                }
                else
                {
                    Debug.Log("[NORVATECPanelRoomSettingController::OnClearContentRequestComplete] Not IsConnected");
                    VRMeetingMultiplayerManager.instance.LocalClearAllMessage();
                }
            }
            EventBus.TriggerEvent(new ClearRoomCompleteEvent(null));
            SetBlockerEnable(false);
        }

        void
        OnClearContentRequestError(string inError)
        {
            // On error, an error event is raised, the share button is restored from shareState and
            // the blocker is released.
            Debug.LogError("[NORVATECPanelRoomSettingController::OnClearContentRequestError]Error when call \"clear all\" request, msg: " + inError);
            EventBus.TriggerEvent(new ClearRoomRequestErrorEvent(null));
            panelView.SetShareBtnState(shareState);
            SetBlockerEnable(false);
        }
        #endregion

        #region Permanent Room

        /// <summary>
        /// Both permanent buttons stay disabled until the reply. The toggle changes only in
        /// OnSetPermanentRequestComplete, not on the click.
        /// </summary>
        public void OnTurnOnPermanentBtnClick()
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnTurnOnPermanentBtnClick][Enter]");
            VrMeetingWebServiceHelperForPermanent webService = new VrMeetingWebServiceHelperForPermanent();
            SetPermanentInputData dataToSend = new SetPermanentInputData();
            dataToSend.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            dataToSend.permanent = true;
            Debug.Log("[NORVATECPanelRoomSettingController::OnTurnOnPermanentBtnClick] permanent : " + dataToSend.permanent);
            panelView.EnablePermanentBtns(false);
            webService.SetPermanentRequest(dataToSend, OnSetPermanentRequestComplete, OnSetPermanentRequestError);
            Debug.Log("[NORVATECPanelRoomSettingController::OnTurnOnPermanentBtnClick][Leave]");
        }

        /// <summary>
        /// Same request as turning on, with permanent set to false.
        /// </summary>
        public void OnTurnOffPermanentBtnClick()
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnTurnOffPermanentBtnClick][Enter]");
            VrMeetingWebServiceHelperForPermanent webService = new VrMeetingWebServiceHelperForPermanent();
            SetPermanentInputData dataToSend = new SetPermanentInputData();
            dataToSend.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            dataToSend.permanent = false;
            Debug.Log("[NORVATECPanelRoomSettingController::OnTurnOffPermanentBtnClick] permanent : " + dataToSend.permanent);
            panelView.EnablePermanentBtns(false);
            webService.SetPermanentRequest(dataToSend, OnSetPermanentRequestComplete, OnSetPermanentRequestError);
            Debug.Log("[NORVATECPanelRoomSettingController::OnTurnOffPermanentBtnClick][Leave]");
        }

        #endregion


        /// <summary>
        /// A preview reply moves to Preview, which lets the share button be used.
        /// </summary>
        private void OnReceivePreviewTableEvent(PreviewTableEvent theEvent)
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnReceivePreviewTableEvent]");
            shareState = ShareState.Preview;
            panelView.SetShareBtnState(shareState);
            panelView.HideOtherIsSharingMsg();
        }

        /// <summary>
        /// Recomputes useShareTable from the table data: false for a custom/custom table, otherwise
        /// true. Then it sets Shared if the local user owns the table, or Disabled with the owner's
        /// name if not. The blocker is released in every case.
        /// </summary>
        private void OnReceiveShareTableEvent(ShareTableEvent theEvent)
        {
            TableData tableData = TableDevice.CurrentTableData;
            if (tableData != null && tableData.tableShape == TableShape.Custom && tableData.tableSize == TableSize.Custom)
            {
                useShareTable = false;
                Debug.Log("[NORVATECPanelRoomSettingController::OnReceiveShareTableEvent] No table for sharing");
            }
            else
            {
                useShareTable = true;
                Debug.Log("[NORVATECPanelRoomSettingController::OnReceiveShareTableEvent]OwnerId:" + theEvent.ownerId);
            }

            if (useShareTable) {
                string ownerId = theEvent.ownerId;
                if (ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id) {
                    shareState = ShareState.Shared;
                    panelView.SetShareBtnState(shareState);
                    panelView.HideOtherIsSharingMsg();
                }
                else {
                    shareState = ShareState.Disabled;
                    panelView.SetShareBtnState(shareState);
                    ShowOtherIsSharingMsgById(ownerId);
                }
            }
            SetBlockerEnable(false);
        }

        private void OnRequestShareTableFail(RequestShareTableFailEvent theEvent)
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnRequestShareTableFail]controlCode:" + theEvent.controlCode);
            // For TableIsAlreadyShared, the state and button stay as they are. Any other failure
            // code returns to Normal. The blocker is released either way.
            if (theEvent.controlCode != TableRequestCallbackDef.TableSharingControlCode.TableIsAlreadyShared) {
                shareState = ShareState.Normal;
                panelView.SetShareBtnState(shareState);
            }
            SetBlockerEnable(false);
        }

        /// <summary>
        /// A closed table clears every seat, returns to Normal and releases the blocker. When
        /// sharing is in use it immediately requests a fresh preview, so closing always leads back
        /// to a preview.
        /// </summary>
        private void OnReceiveCloseTableEvent(CloseTableEvent theEvent)
        {
            Debug.Log("[NORVATECPanelRoomSettingController::OnReceiveCloseTableEvent]");
            ResetSeats();
            shareState = ShareState.Normal;
            panelView.SetShareBtnState(shareState);
            panelView.HideOtherIsSharingMsg();
            SetBlockerEnable(false);
            if (useShareTable) {
                RequestPreviewTable();
            }
        }

        private void OnReceiveOccupyingSeatEvent(OccupySeatEvent theEvent)
        {
            // Out-of-range seat indexes are ignored.
            if (theEvent.seatIndex >= 0 && theEvent.seatIndex < seats.Count)
            {
                seats[theEvent.seatIndex].occupiedUserId = theEvent.requestUserId;
            }
        }

        private void OnReceiveReleasingSeatEvent(ReleaseSeatEvent theEvent)
        {
            // Out-of-range seat indexes are ignored, as for occupy events.
            if (theEvent.seatIndex >= 0 && theEvent.seatIndex < seats.Count)
            {
                seats[theEvent.seatIndex].occupiedUserId = string.Empty;
            }
        }

        void OnSetPermanentRequestComplete(string inStr)
        {
            // The reply is parsed only to read permanentPublicWindows. That value is stored in
            // session data, sent to other clients and used to flip the toggle.
            VRMeeting.Events.UI.FileStorageMainUiEvents.JoinFileRoomBtnClickEvent parseInfo = JsonUtility.FromJson<VRMeeting.Events.UI.FileStorageMainUiEvents.JoinFileRoomBtnClickEvent>(inStr);
            if (parseInfo != null)
            {
                Debug.Log("[NORVATECPanelRoomSettingController::OnSetPermanentRequestComplete] permanent : " + parseInfo.permanentPublicWindows);
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows = parseInfo.permanentPublicWindows;

                // sync data to others
                VRMeetingMultiplayerManager.instance.SendUpdateMeetingRoomPermanentStatusMessage(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows);

                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows)
                {
                    panelView.SwitchToTurnOffPermanentBtn();
                }
                else
                {
                    panelView.SwitchToTurnOnPermanentBtn();
                }
            }
            else
            {
                Debug.LogError("[NORVATECPanelRoomSettingController::OnSetPermanentRequestComplete] Parse returned data failed, raw : " + inStr);
            }
            // The buttons are re-enabled whether or not parsing succeeded.
            panelView.EnablePermanentBtns(true);
        }

        void
        OnSetPermanentRequestError(string inErr)
        {
            Debug.LogError("[NORVATECPanelRoomSettingController::OnSetPermanentRequestError] Error : " + inErr);
            // On error the buttons are re-enabled and the toggle and room data stay unchanged.
            panelView.EnablePermanentBtns(true);
        }
    }
}
