using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.Whiteboard;
using VRMeeting.Whiteboard;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The whiteboard panel of the sync menu, from which whiteboard windows are opened: the user's boards (Whiteboard 01 to
    /// the device's maximum, by their index) as the whiteboard device lists them, a new board made, a board opened.
    /// </summary>
    public class PDSPanelWhiteboardController : PDSPanelBaseController
    {
        /// <summary>
        /// The last list delivered by RetrieveWhiteboardListEvent; null until one arrives.
        /// </summary>
        private WhiteboardDataSet boards;

        protected override void OnEnable()
        {
            base.OnEnable();
            EventBus.StartListeningEvent<RetrieveWhiteboardListEvent>(OnRetrieveWhiteboardListEvent);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Listening stops after the base disable runs.
            EventBus.StopListeningEvent<RetrieveWhiteboardListEvent>(OnRetrieveWhiteboardListEvent);
        }

        private void OnRetrieveWhiteboardListEvent(RetrieveWhiteboardListEvent inEvent)
        {
            boards = inEvent.whiteboardDataSet;
        }

        /// <summary> Makes a new board at the first free index (none over the maximum) and opens its window beside the panel. </summary>
        public void OnCreateBtnClick()
        {
            // Indices start at 1; with boards at 1, 2 and 4 the loop stops at 3.
            int boardIndex = 1;
            while (boardIndex <= WhiteboardDevice.MaxWhiteboardNumber && null != FindBoard(boardIndex))
            {
                boardIndex++;
            }
            // When every index up to the maximum is taken, the create event is still sent,
            // carrying InvalidId.
            if (boardIndex > WhiteboardDevice.MaxWhiteboardNumber)
            {
                boardIndex = WhiteboardDevice.InvalidId;
            }
            Debug.Log("[PDSPanelWhiteboardController][OnCreateBtnClick] boardIndex : " + boardIndex);
            EventBus.TriggerEvent(new WhiteboardCreateEvent(gameObject, boardIndex));
        }

        /// <summary> Opens the window of the user's board at the index, beside the panel, unless it is open. </summary>
        public void OnOpenBoardBtnClick(int inBoardIndex)
        {
            SingleWhiteboardData board = FindBoard(inBoardIndex);
            // An unknown index or an already open board sends nothing.
            if (null == board || board.IsOpened)
            {
                Debug.LogWarning("[PDSPanelWhiteboardController][OnOpenBoardBtnClick] No closed board at index : " + inBoardIndex);
                return;
            }
            EventBus.TriggerEvent(new PDSCreateWhiteboardWindowEvent(Hand.RIGHT, gameObject, new WhiteboardDataPackage(inBoardIndex, board.id)));
        }

        // The user's board at the index in the device's list as it is now.
        private SingleWhiteboardData FindBoard(int inBoardIndex)
        {
            // The list is requested and boards is read right after, so only a
            // RetrieveWhiteboardListEvent handled during this call refreshes it; otherwise the
            // last list received is used.
            EventBus.TriggerEvent(new GetWhiteboardListEvent());
            if (null == boards || null == boards.whiteboards)
            {
                return null;
            }
            // Array.Find returns the first board with that index, or null when none matches.
            return System.Array.Find(boards.whiteboards, board => board.CustomData.index == inBoardIndex);
        }

        /// <summary> Closes the panel, as the panel button of the sync menu does. </summary>
        public void OnCloseBtnPressUp()
        {
            Debug.Log("[PDSPanelWhiteboardController][OnCloseBtnPressUp]");

            // This is the same open event the sync menu's panel button sends, followed by an
            // explicit close of the whiteboard panel.
            EventBus.TriggerEvent(new PDSOpenWhiteboardPanelEvent(Hand.RIGHT, gameObject));
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.Whiteboard));
        }
    }
}
