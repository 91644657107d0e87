/*
 * Drives the table setup menu. It tracks the chosen table shape and size plus a fixed list of 30
 * seats, sends preview, share and close requests through the TableFunctions component on the same
 * object, and updates the view from table events on the EventBus. Enabling subscribes to five
 * table events, announces menu focus and rebuilds the view from TableDevice.CurrentTableData,
 * requesting a preview if no table exists. Disabling unsubscribes and closes a table that exists
 * but is not shared. Size buttons change the selection and request a close, and the close event
 * handler then requests a new preview with the new size.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.TableEvents;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Table;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    public class PrototypeTableMenuController : MenuController
    {
        private PrototypeTableMenuView prototypeTableMenuView;

        private TableFunctions tableFunctions;

        /// <summary>
        /// Holds totalSeatNum entries once Awake has run; entry i mirrors entry i of the table's
        /// seat list and the seat index carried by seat events.
        /// </summary>
        private List<Seat> seats;

        /// <summary>
        /// Default selections used until table data names a defined shape or size; they persist
        /// across enables of the same object.
        /// </summary>
        private TableShape selectedTableShape = TableShape.Universal;

        private TableSize selectedTableSize = TableSize.Small;

        private readonly int totalSeatNum = 30;

        protected override void Awake()
        {
            base.Awake();

            // Fetched in Awake, before OnEnable can call the request methods that use it.
            tableFunctions = GetComponent<TableFunctions>();
            InitializeSeats();
        }

        private void OnEnable()
        {
            // Each handler added here is removed in OnDisable with the same method group, so
            // repeated enables do not stack listeners.
            CommonComponent.EventBus.StartListeningEvent<PreviewTableEvent>(OnReceivePreviewTableEvent);
            CommonComponent.EventBus.StartListeningEvent<ShareTableEvent>(OnReceiveShareTableEvent);
            CommonComponent.EventBus.StartListeningEvent<CloseTableEvent>(OnReceiveCloseTableEvent);
            CommonComponent.EventBus.StartListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            CommonComponent.EventBus.StartListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);

            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuFocusEvent(gameObject.name));

            InitializeMenu();
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuLeaveFocusEvent(gameObject.name));

            CommonComponent.EventBus.StopListeningEvent<PreviewTableEvent>(OnReceivePreviewTableEvent);
            CommonComponent.EventBus.StopListeningEvent<ShareTableEvent>(OnReceiveShareTableEvent);
            CommonComponent.EventBus.StopListeningEvent<CloseTableEvent>(OnReceiveCloseTableEvent);
            CommonComponent.EventBus.StopListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            CommonComponent.EventBus.StopListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);

            // A previewed table that was never shared is closed when the menu is disabled; a
            // shared table is left in place.
            if (!TableDevice.IsTableSharing && TableDevice.IsTableExisting)
            {
                RequestCloseTable();
            }
        }

        protected override void SetMenuView(MenuView view)
        {
            prototypeTableMenuView = view as PrototypeTableMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void InitializeMenu()
        {
            TableData tableData = TableDevice.CurrentTableData;

            Debug.Log("[Menu::InitializeMenu] tableData.tableShape: " + tableData.tableShape);
            Debug.Log("[Menu::InitializeMenu] tableData.tableSize: " + tableData.tableSize);
            // NotDefined keeps the current selection, so with no table yet the shape and size stay
            // Universal and Small on first enable, or whatever was picked before.
            selectedTableShape = (tableData.tableShape == TableShape.NotDefined) ? selectedTableShape : tableData.tableShape;
            selectedTableSize = (tableData.tableSize == TableSize.NotDefined) ? selectedTableSize : tableData.tableSize;

            SelectTableShape(selectedTableShape);
            SelectTableSize(selectedTableSize);

            // Close is offered only to the owner of an existing table, preview only when no table
            // exists or is shared, and share only when a table exists but is not yet shared.
            prototypeTableMenuView.SetCloseTableActive(TableDevice.IsTableExisting && VRMeetingDataManager.instance.UsersData.Me.Profile.Id == tableData.ownerId);
            prototypeTableMenuView.SetPreviewTableActive(!TableDevice.IsTableExisting && !TableDevice.IsTableSharing);
            prototypeTableMenuView.SetShareTableActive(TableDevice.IsTableExisting && !TableDevice.IsTableSharing);

            if (TableDevice.IsTableSharing)
            {
                prototypeTableMenuView.DisableAllTableOptions();
            }

            if (!TableDevice.IsTableExisting)
            {
                // With no table present, a preview is requested at once with the selection just
                // applied, so opening the menu spawns one.
                OnPreviewTableButtonClicked();
            }

            prototypeTableMenuView.SetSpawnedTableMessage(tableData.tableShape, tableData.tableSize, tableData.ownerId);
            prototypeTableMenuView.SetNowSharingMessage(TableDevice.IsTableSharing);

            // A null seat list leaves the seat message untouched, and entries past the 30 local
            // seats are ignored, so a list of 35 copies only indexes 0 to 29.
            if (tableData.seatsList != null)
            {
                for (int i = 0; i < tableData.seatsList.Count; i++)
                {
                    if (i < seats.Count)
                    {
                        seats[i].occupiedUserId = tableData.seatsList[i].occupiedUserId;
                    }
                }
                prototypeTableMenuView.SetSeatStatusMessage(seats);
            }
        }

        private void InitializeSeats()
        {
            seats = new List<Seat>();

            for (int i = 0; i < totalSeatNum; i++)
            {
                seats.Add(new Seat());
            }
        }

        private void ResetSeats()
        {
            // Relies on InitializeSeats having filled all totalSeatNum entries in Awake.
            for (int i = 0; i < totalSeatNum; i++)
            {
                seats[i].occupiedUserId = string.Empty;
            }
        }

        private void SelectTableShape(TableShape shape)
        {
            // Universal is the only shape handled; any other value logs an error and leaves the
            // previous selection and highlight unchanged.
            if (shape == TableShape.Universal)
            {
                selectedTableShape = TableShape.Universal;
                prototypeTableMenuView.HighlightRoundTableButton();
            }
            else
            {
                Debug.LogError("[PrototypeTableMenuController::SelectTableShape] No such table shape defined: " + shape);
            }
        }

        private void SelectTableSize(TableSize size)
        {
            switch (size)
            {
                case TableSize.Small:
                    selectedTableSize = TableSize.Small;
                    prototypeTableMenuView.HighlightSmallButton();
                    break;
                case TableSize.Medium:
                    selectedTableSize = TableSize.Medium;
                    prototypeTableMenuView.HighlightMediumButton();
                    break;
                case TableSize.Large:
                    selectedTableSize = TableSize.Large;
                    prototypeTableMenuView.HighlightLargeButton();
                    break;
                case TableSize.Auditorium:
                    selectedTableSize = TableSize.Auditorium;
                    prototypeTableMenuView.HighlightAuditoriumButton();
                    break;
                // NotDefined and unknown values end up here and keep the previous size.
                default:
                    Debug.LogError("[PrototypeTableMenuController::SelectTableSize] No such table size defined: " + size);
                    break;
            }
        }

        public void RequestPreviewTable()
        {
            string requestUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Sends the current selections; the result reaches this menu only through the
            // PreviewTableEvent handler.
            tableFunctions.RequestPreviewTable(selectedTableShape, selectedTableSize, requestUserId);
        }

        public void RequestCloseTable()
        {
            string requestUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tableFunctions.RequestCloseTable(requestUserId);
        }

        public void RequestShareTable()
        {
            string requestUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tableFunctions.RequestShareTable(selectedTableShape, selectedTableSize, requestUserId);
        }

        public void OnSmallButtonClicked()
        {
            SelectTableSize(TableSize.Small);
            // Changing size closes the current table; when the CloseTableEvent arrives while the
            // menu is enabled, its handler previews again, so clicking Medium leads to
            // RequestPreviewTable(Universal, Medium, own id).
            RequestCloseTable();
        }

        public void OnMediumButtonClicked()
        {
            SelectTableSize(TableSize.Medium);
            RequestCloseTable();
        }

        public void OnLargeButtonClicked()
        {
            SelectTableSize(TableSize.Large);
            RequestCloseTable();
        }

        public void OnAuditoriumButtonClicked()
        {
            SelectTableSize(TableSize.Auditorium);
            RequestCloseTable();
        }

        public void OnPreviewTableButtonClicked()
        {
            RequestPreviewTable();
        }

        public void OnCloseTableButtonClicked()
        {
            RequestCloseTable();
        }

        public void OnShareTableButtonClicked()
        {
            RequestShareTable();
        }

        private void OnReceivePreviewTableEvent(PreviewTableEvent theEvent)
        {
            // A fresh preview is unshared, so only sharing is offered next; the seat list shown is
            // the local one, not taken from the event.
            prototypeTableMenuView.SetSpawnedTableMessage(theEvent.tableShape, theEvent.tableSize, theEvent.ownerId);
            prototypeTableMenuView.SetNowSharingMessage(false);
            prototypeTableMenuView.SetSeatStatusMessage(seats);

            prototypeTableMenuView.SetCloseTableActive(false);
            prototypeTableMenuView.SetPreviewTableActive(false);
            prototypeTableMenuView.SetShareTableActive(true);
        }

        private void OnReceiveShareTableEvent(ShareTableEvent theEvent)
        {
            string ownerId = theEvent.ownerId;

            prototypeTableMenuView.SetSpawnedTableMessage(theEvent.tableShape, theEvent.tableSize, theEvent.ownerId);
            prototypeTableMenuView.SetNowSharingMessage(true);
            prototypeTableMenuView.SetSeatStatusMessage(seats);

            // Only the owner of the shared table gets the close option, and the size options are
            // locked while sharing.
            bool isMe = ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

            prototypeTableMenuView.SetCloseTableActive(isMe);
            prototypeTableMenuView.SetPreviewTableActive(false);
            prototypeTableMenuView.SetShareTableActive(false);
            prototypeTableMenuView.DisableAllTableOptions();
        }

        private void OnReceiveCloseTableEvent(CloseTableEvent theEvent)
        {
            // Seats are cleared and the view reset before a new preview is requested with the
            // current shape and size, which is how the size buttons replace the table.
            ResetSeats();

            // The request user id fills the owner argument here.
            prototypeTableMenuView.SetSpawnedTableMessage(TableShape.NotDefined, TableSize.NotDefined, theEvent.requestUserId);
            prototypeTableMenuView.SetNowSharingMessage(false);
            prototypeTableMenuView.SetSeatStatusMessage(null);

            prototypeTableMenuView.SetCloseTableActive(false);
            prototypeTableMenuView.SetPreviewTableActive(true);
            prototypeTableMenuView.SetShareTableActive(false);
            prototypeTableMenuView.EnableAllTableOptions();

            RequestPreviewTable();
        }

        private void OnReceiveOccupyingSeatEvent(OccupySeatEvent theEvent)
        {
            // Indexes outside 0 to 29 are ignored, so seatIndex 30 changes nothing and leaves the
            // message as it is.
            if (theEvent.seatIndex >= 0 && theEvent.seatIndex < seats.Count)
            {
                seats[theEvent.seatIndex].occupiedUserId = theEvent.requestUserId;
                prototypeTableMenuView.SetSeatStatusMessage(seats);
            }
        }

        private void OnReceiveReleasingSeatEvent(ReleaseSeatEvent theEvent)
        {
            if (theEvent.seatIndex >= 0 && theEvent.seatIndex < seats.Count)
            {
                // An empty string marks a free seat, matching ResetSeats.
                seats[theEvent.seatIndex].occupiedUserId = string.Empty;
                prototypeTableMenuView.SetSeatStatusMessage(seats);
            }
        }
    }
}
