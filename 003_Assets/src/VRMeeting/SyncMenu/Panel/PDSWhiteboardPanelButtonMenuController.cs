using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Panel
{
    /// <summary> Right wedge button of the sync menu that opens and closes the whiteboard panel. </summary>
    public class PDSWhiteboardPanelButtonMenuController : PDSIPanelButtonMenuController
    {
        /// <summary>
        /// Static and shared by every instance. Awake resets it, so a newly created button starts
        /// closed.
        /// </summary>
        public static bool isOpen;
        private PDSIPanelButtonMenuView whiteboardPanelButtonMenuView;

        protected override void Awake()
        {
            base.Awake();

            isOpen = false;
            EventBus.StartListeningEvent<PDSClosePanelEvent>(OnClosePanel);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventBus.StopListeningEvent<PDSClosePanelEvent>(OnClosePanel);
        }

        #region Override

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            whiteboardPanelButtonMenuView = view as PDSIPanelButtonMenuView;
        }

        protected override bool IsPanelOpened()
        {
            return isOpen;
        }

        protected override void OpenPanel(Hand hand)
        {
            Debug.Log($"[{nameof(PDSWhiteboardPanelButtonMenuController)}::{nameof(OpenPanel)}]");
            isOpen = true;
            EventBus.TriggerEvent(new PDSOpenWhiteboardPanelEvent(hand, syncMenuRootObject));
        }

        protected override void ClosePanel(Hand hand)
        {
            Debug.Log($"[{nameof(PDSWhiteboardPanelButtonMenuController)}::{nameof(ClosePanel)}]");
            isOpen = false;
            EventBus.TriggerEvent(new PDSOpenWhiteboardPanelEvent(hand, syncMenuRootObject));
        }

        #endregion

        #region EventBus

        private void OnClosePanel(PDSClosePanelEvent theEvent)
        {
            // Only a whiteboard close clears this button. The view is checked for null because
            // SetMenuView may have received another view type.
            if (theEvent.panelType == PDSClosePanelEvent.PanelType.Whiteboard)
            {
                isOpen = false;
                if (null != whiteboardPanelButtonMenuView)
                {
                    whiteboardPanelButtonMenuView.SetBoardSelected(false);
                }
            }
        }

        #endregion
    }
}
