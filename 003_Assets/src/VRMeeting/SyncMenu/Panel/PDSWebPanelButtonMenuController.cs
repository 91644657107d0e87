using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Panel
{
    /// <summary> Right wedge button of the sync menu that opens and closes the web browser panel. </summary>
    public class PDSWebPanelButtonMenuController : PDSIPanelButtonMenuController
    {
        public static bool isOpen;
        /// <summary>
        /// Typed as the base view, so any panel button view fits. It stays null for a view of
        /// another type, which is why uses check it first.
        /// </summary>
        private PDSIPanelButtonMenuView webPanelButtonMenuView;

        /// <summary> Web page windows opened from this button (e.g. a shared screen page), so the button knows they are open. </summary>
        private readonly List<GameObject> openedWindows = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();

            isOpen = false;
            // Only the close event is heard. This button has no language listener, so its label is
            // not relocalized here.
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
            webPanelButtonMenuView = view as PDSIPanelButtonMenuView;
        }

        protected override bool IsPanelOpened()
        {
            return isOpen;
        }

        protected override void OpenPanel(Hand hand)
        {
            Debug.Log($"[{nameof(PDSWebPanelButtonMenuController)}::{nameof(OpenPanel)}]");
            isOpen = true;
            EventBus.TriggerEvent(new PDSOpenWebBrowserPanelEvent(hand, syncMenuRootObject));
        }

        protected override void ClosePanel(Hand hand)
        {
            Debug.Log($"[{nameof(PDSWebPanelButtonMenuController)}::{nameof(ClosePanel)}]");
            isOpen = false;
            EventBus.TriggerEvent(new PDSOpenWebBrowserPanelEvent(hand, syncMenuRootObject));
        }

        #endregion

        public void RecordNewWindow(GameObject inWindow)
        {
            // Destroyed windows compare equal to null in Unity, so they are pruned before the
            // duplicate check. A null window or one already recorded is not added.
            openedWindows.RemoveAll(window => null == window);
            if (null != inWindow && !openedWindows.Contains(inWindow))
            {
                openedWindows.Add(inWindow);
            }
        }

        public int GetOpenedWindowCount()
        {
            // Prunes first so destroyed windows are not counted. For example, three recorded
            // windows with one destroyed gives 2.
            openedWindows.RemoveAll(window => null == window);
            return openedWindows.Count;
        }

        #region EventBus

        private void OnClosePanel(PDSClosePanelEvent theEvent)
        {
            if (theEvent.panelType == PDSClosePanelEvent.PanelType.WebBrowser)
            {
                isOpen = false;
                if (null != webPanelButtonMenuView)
                {
                    webPanelButtonMenuView.SetBoardSelected(false);
                }
            }
        }

        #endregion
    }
}
