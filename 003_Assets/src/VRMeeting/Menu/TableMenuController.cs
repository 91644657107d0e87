/*
 * Runs the table menu by connecting the view's buttons to handlers and passing preview, close and
 * share requests to TableFunctions, each tagged with the local user's id and the selected shape
 * and size. It also reacts to table events from the EventBus by setting the share button state,
 * the "other is sharing" message and whether table options are enabled. A fixed list of 30 seats
 * follows occupy and release events. Awake wires the buttons, Init subscribes and restores the UI
 * from TableDevice, and UnInit unsubscribes. A size click highlights the new size and asks to
 * close the table; when a CloseTableEvent arrives, its handler previews again with the stored
 * shape and size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CommonComponent;
using VRMeeting.Table;
using VRMeeting.Events.UI;
using VRMeeting.Events.TableEvents;

namespace VRMeeting.Menu
{
    public class TableMenuController : SubMenuController
    {
        /// <summary>
        /// Set by SetMenuView with an "as" cast, so it is null when the given view is some other
        /// MenuView type.
        /// </summary>
        private TableMenuView tableMenuView;
        /// <summary>
        /// Every request leaves through this component, which Awake takes from the same GameObject.
        /// </summary>
        private TableFunctions tableFunctions;

        /// <summary>
        /// Defaults that stay in place when TableDevice reports Null, and the shape and size sent
        /// with every preview and share request.
        /// </summary>
        TableShape selectedTableShape = TableShape.Universal;
        TableSize selectedTableSize = TableSize.Small;

        /// <summary>
        /// Occupancy by seat index as sent in seat events, where an empty string marks a free seat.
        /// </summary>
        private List<Seat> seats;
		/// <summary>
		/// ResetSeats loops to this count, so it relies on InitializeSeats having filled exactly
		/// this many entries.
		/// </summary>
		private readonly int totalSeatNum = 30;

        protected override void Awake()
        {
            base.Awake();
            // Must run before any request, because each Request method calls through this field.
            tableFunctions = GetComponent<TableFunctions>();
            InitializeSeats();

            // The eight callbacks are positional, so their order must match the parameter order of
            // InitButtons.
            tableMenuView.InitButtons(
                    new UnityAction(OnSmallButtonClicked),
                    new UnityAction(OnMediumButtonClicked),
                    new UnityAction(OnLargeButtonClicked),
                    new UnityAction(OnAuditoriumButtonClicked),
                    new UnityAction(OnShareTableButtonClicked),
                    new UnityAction(OnCloseTableButtonClicked),
                    new UnityAction(OnDisabledButtonClicked),
                    new UnityAction(OnTableSizeBtnAlreadyClicked)
                );
        }

        public override void Init()
        {
            // Each handler is removed in UnInit with the same delegate, keeping subscribe and
            // unsubscribe paired.
            EventBus.StartListeningEvent<PreviewTableEvent>(OnReceivePreviewTableEvent);
            EventBus.StartListeningEvent<ShareTableEvent>(OnReceiveShareTableEvent);
            EventBus.StartListeningEvent<CloseTableEvent>(OnReceiveCloseTableEvent);
            EventBus.StartListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            EventBus.StartListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);
            EventBus.StartListeningEvent<RequestShareTableFailEvent>(OnRequestShareTableFail);

            // Runs after subscribing, so the menu reflects TableDevice's current state on top of
            // live events.
            InitializeMenu();
        }

        public override void UnInit()
        {
            EventBus.StopListeningEvent<PreviewTableEvent>(OnReceivePreviewTableEvent);
            EventBus.StopListeningEvent<ShareTableEvent>(OnReceiveShareTableEvent);
            EventBus.StopListeningEvent<CloseTableEvent>(OnReceiveCloseTableEvent);
            EventBus.StopListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            EventBus.StopListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);
            EventBus.StopListeningEvent<RequestShareTableFailEvent>(OnRequestShareTableFail);
            
            // close the table if it exists and is not shared
            if (!TableDevice.IsTableSharing && TableDevice.IsTableExisting) {
                // The close request is skipped while the table is shared, so a shared table stays
                // open after this menu is torn down.
                RequestCloseTable();
            }

            base.UnInit();
        }

        protected override void SetMenuView(MenuView view)
        {
            this.tableMenuView = view as TableMenuView;
        }

        protected override void CreateMenuModel()
        {
            
        }

        /// <summary>
        /// If no name is found for the id, the message is not shown and the view keeps its previous
        /// message state.
        /// </summary>
        private void ShowOtherIsSharingMsgById(string ownerId) {
            string ownerName;
            if (MenuUtil.GetUserNameById(ownerId, out ownerName)) {
                tableMenuView.ShowOtherIsSharingMsg(ownerName);
            }
        }

        private void InitializeMenu()
        {
            TableData tableData = TableDevice.CurrentTableData;

            Debug.Log("[Menu::InitializeMenu] tableData.tableShape: " + tableData.tableShape.ToString());
            Debug.Log("[Menu::InitializeMenu] tableData.tableSize: " + tableData.tableSize.ToString());

            // initial selectedTableShape and selectedTableSize
            selectedTableShape = (tableData.tableShape == TableShape.Null) ? selectedTableShape : tableData.tableShape;
            selectedTableSize = (tableData.tableSize == TableSize.Null) ? selectedTableSize : tableData.tableSize;

            // SelectTableSize also highlights the matching size button, so the view matches the
            // restored size.
            SelectTableShape(selectedTableShape);
            SelectTableSize(selectedTableSize);

            // The share button becomes Clicked for the owner, Disabled for everyone else, and
            // Normal when nobody is sharing.
            if (TableDevice.IsTableSharing) { // restore share state of share button  
                if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == tableData.ownerId) {
                    // I share the table
                    tableMenuView.SetShareBtnState(BtnState.Clicked);
                    tableMenuView.HideOtherIsSharingMsg(); 
                }
                else {
                    // shared by someone else
                    tableMenuView.SetShareBtnState(BtnState.Disabled);
                    ShowOtherIsSharingMsgById(tableData.ownerId);
                }
            }
            else {
                // not shared
                tableMenuView.SetShareBtnState(BtnState.Normal);
                tableMenuView.HideOtherIsSharingMsg();
            }

            // if table is shared, disable table options (size and table preview buttons)
            if(TableDevice.IsTableSharing)
            {
                // Options are only re-enabled in OnReceiveCloseTableEvent, not here.
                tableMenuView.DisableAllTableOptions();
            }
            
            // With no table, a preview is requested right away using the restored shape and size.
            if(!TableDevice.IsTableExisting)
            {
                // the table does not exist
                OnPreviewTableButtonClicked();
            }

            // Extra entries are ignored, so 35 stored seats copy only the first 30; missing seats
            // keep their current ids.
            if (tableData.seatsList != null) {
                for (int i = 0; i < tableData.seatsList.Count; i++) {
                    if (i < seats.Count) {
                        seats[i].occupiedUserId = tableData.seatsList[i].occupiedUserId;
                    }
                }
            }
        }

        void InitializeSeats()
        {
            seats = new List<Seat>();
			for (int i = 0; i < totalSeatNum; i++) {
				seats.Add(new Seat());
			}
        }

        /// <summary>
        /// Clears every seat without reallocating, which requires InitializeSeats to have run in
        /// Awake.
        /// </summary>
        void ResetSeats() {
            for (int i = 0; i < totalSeatNum; i++) {
                seats[i].occupiedUserId = string.Empty;
            }
        }

        /// <summary>
        /// Universal is the only shape accepted; any other value is logged and leaves
        /// selectedTableShape unchanged.
        /// </summary>
        void SelectTableShape(TableShape shape)
        {
            // prototype only has one shape
            if(shape == TableShape.Universal)
            {
                selectedTableShape = TableShape.Universal;
            }
            else
            {
                Debug.LogError("[TableMenuController::SelectTableShape] No such table shape defined: " + shape.ToString());
            }
        }

        /// <summary>
        /// The default branch covers Null and other unknown sizes, leaving the selection and the
        /// highlight unchanged.
        /// </summary>
        void SelectTableSize(TableSize size)
        {
            switch (size)
            {
                case TableSize.Small:
                    selectedTableSize = TableSize.Small;
                    tableMenuView.HighlightSmallButton();
                    break;
                case TableSize.Medium:
                    selectedTableSize = TableSize.Medium;
                    tableMenuView.HighlightMediumButton();
                    break;
                case TableSize.Large:
                    selectedTableSize = TableSize.Large;
                    tableMenuView.HighlightLargeButton();
                    break;
                case TableSize.Auditorium:
                    selectedTableSize = TableSize.Auditorium;
                    tableMenuView.HighlightAuditoriumButton();
                    break;
                default:
                    Debug.LogError("[PrototypeTableMenuController::SelectTableSize] No such table size defined: " + size.ToString());
                    break;
            }
        }

        /// <summary>
        /// Sends the currently selected shape and size, so it previews the last choice made.
        /// </summary>
        public void RequestPreviewTable()
        {
            var requestUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tableFunctions.RequestPreviewTable(selectedTableShape, selectedTableSize, requestUserId);
        }

        public void RequestCloseTable()
        {
            var requestUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tableFunctions.RequestCloseTable(requestUserId);
        }

        public void RequestShareTable()
        {
            tableMenuView.SetShareBtnState(BtnState.Disabled); // immediately lock the state of share button, this button will be unlocked when there is a response from server
            var requestUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tableFunctions.RequestShareTable(selectedTableShape, selectedTableSize, requestUserId);
        }

        /// <summary>
        /// Closes rather than previews the table; the preview with the new size comes from
        /// OnReceiveCloseTableEvent after the close is reported.
        /// </summary>
        public void OnSmallButtonClicked()
        {
            EventBus.TriggerEvent(new ClickEvent());
            SelectTableSize(TableSize.Small);

            RequestCloseTable();
        }

        public void OnMediumButtonClicked()
        {
            EventBus.TriggerEvent(new ClickEvent());
            SelectTableSize(TableSize.Medium);

            RequestCloseTable();
        }

        public void OnLargeButtonClicked()
        {
            EventBus.TriggerEvent(new ClickEvent());
            SelectTableSize(TableSize.Large);

            RequestCloseTable();
        }

        public void OnAuditoriumButtonClicked()
        {
            EventBus.TriggerEvent(new ClickEvent());
            SelectTableSize(TableSize.Auditorium);

            RequestCloseTable();
        }

        /// <summary>
        /// Unlike the other button handlers it raises no ClickEvent, since InitializeMenu also
        /// calls it with no user click.
        /// </summary>
        public void OnPreviewTableButtonClicked()
        {
            RequestPreviewTable();
        }

        public void OnCloseTableButtonClicked()
        {
            EventBus.TriggerEvent(new ClickEvent());  
            RequestCloseTable();
        }

        public void OnShareTableButtonClicked()
        {
            EventBus.TriggerEvent(new ClickEvent());
            RequestShareTable();
        }

        /// <summary>
        /// Disabled buttons raise NonselectableEvent instead of ClickEvent and change no state.
        /// </summary>
        public void OnDisabledButtonClicked()
        {
            EventBus.TriggerEvent(new NonselectableEvent());
        }

        /// <summary>
        /// Clicking the size already selected gives click feedback only and sends no close request,
        /// so the table is left as it is.
        /// </summary>
        public void OnTableSizeBtnAlreadyClicked()
        {
            EventBus.TriggerEvent(new ClickEvent());
        }

        /// <summary>
        /// A preview means no one is sharing, so the share button is unlocked and the message
        /// hidden.
        /// </summary>
        private void OnReceivePreviewTableEvent(PreviewTableEvent theEvent)
        {
            tableMenuView.SetShareBtnState(BtnState.Normal);
            tableMenuView.HideOtherIsSharingMsg();
        }

        /// <summary>
        /// Sets the button to Clicked for the local owner and Disabled for others; size and preview
        /// options are disabled in both cases.
        /// </summary>
        private void OnReceiveShareTableEvent(ShareTableEvent theEvent)
        {
            var ownerId = theEvent.ownerId;
            if(ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {   
                tableMenuView.SetShareBtnState(BtnState.Clicked);
                tableMenuView.HideOtherIsSharingMsg();
            }
            else
            {
                tableMenuView.SetShareBtnState(BtnState.Disabled);
                ShowOtherIsSharingMsgById(ownerId);
            }
            tableMenuView.DisableAllTableOptions();
        }

        /// <summary>
        /// Unlocks the button that RequestShareTable disabled, except when the failure is
        /// TableIsAlreadyShared, where it stays Disabled.
        /// </summary>
        private void OnRequestShareTableFail(RequestShareTableFailEvent theEvent)
        {
            if (theEvent.controlCode != TableRequestCallbackDef.TableSharingControlCode.TableIsAlreadyShared) {
                tableMenuView.SetShareBtnState(BtnState.Normal);
            }
        }

        /// <summary>
        /// Clears seats and restores the unshared UI before requesting a new preview with the
        /// stored shape and size.
        /// </summary>
        private void OnReceiveCloseTableEvent(CloseTableEvent theEvent)
        {
            ResetSeats();
            tableMenuView.SetShareBtnState(BtnState.Normal);
            tableMenuView.HideOtherIsSharingMsg();
            tableMenuView.EnableAllTableOptions();
            RequestPreviewTable(); // after current table is closed, preview table with last combination
        }

        /// <summary>
        /// Indexes outside 0 to seats.Count - 1 are ignored, and a valid index overwrites any
        /// earlier occupant.
        /// </summary>
        private void OnReceiveOccupyingSeatEvent(OccupySeatEvent theEvent)
        {
            if (theEvent.seatIndex >= 0 && theEvent.seatIndex < seats.Count) {
                seats[theEvent.seatIndex].occupiedUserId = theEvent.requestUserId;
            }
        }

        /// <summary>
        /// Uses the same bounds check as occupying and marks the seat free with an empty string.
        /// </summary>
        private void OnReceiveReleasingSeatEvent(ReleaseSeatEvent theEvent)
        {
            if (theEvent.seatIndex >= 0 && theEvent.seatIndex < seats.Count) {
                seats[theEvent.seatIndex].occupiedUserId = string.Empty;
            }
        }
    }
}
