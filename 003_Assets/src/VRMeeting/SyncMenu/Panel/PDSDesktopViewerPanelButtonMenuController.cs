/*
 * Drives the sync menu's desktop viewer button. The base class toggle opens or closes the virtual
 * desktop panel by raising bus events, and a static isOpen flag records which state the button
 * believes the panel is in. The flag is set when the button opens or closes the panel. It is
 * cleared when a PDSClosePanelEvent for the desktop viewer arrives from elsewhere, which also
 * removes the button's selected highlight. Language changes reload the label text.
 */
using CommonComponent;
using System;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Panel
{
    public class PDSDesktopViewerPanelButtonMenuController : PDSIPanelButtonMenuController
    {
        /// <summary>
        /// Static, so every instance shares one value and other classes can read it; Awake resets
        /// it to false each time an instance wakes.
        /// </summary>
        public static Boolean isOpen;
        private PDSDesktopViewerPanelButtonMenuView desktopViewerPanelButtonMenuView;

        protected override void Awake()
        {
            base.Awake();

            isOpen = false;
            // Uses the view field, so SetMenuView must have assigned a
            // PDSDesktopViewerPanelButtonMenuView by the time base.Awake returns, or this call
            // throws.
            desktopViewerPanelButtonMenuView.ChangePanelLabelLanguage("STRING_PDS_SyncMenu_RightWing_Desktop");

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<PDSClosePanelEvent>(OnClosePanel);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<PDSClosePanelEvent>(OnClosePanel);
        }

        #region Override

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            // The as cast leaves the field null when the view is some other type; base.SetMenuView
            // has already stored the same object for the base class's own use.
            desktopViewerPanelButtonMenuView = view as PDSDesktopViewerPanelButtonMenuView;
        }

        protected override void OnRightWedgeOpened(PDSOpenRightWedgeEvent theEvent)
        {
            base.OnRightWedgeOpened(theEvent);
        }

        protected override bool IsPanelOpened()
        {
            return isOpen;
        }

        protected override void OpenPanel(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSDesktopViewerPanelButtonMenuController)}::{nameof(OpenPanel)}] {nameof(syncMenuRootObject)}: {syncMenuRootObject.name}");
            isOpen = true;
            EventBus.TriggerEvent(new PDSOpenVirtualDesktopPanelEvent(hand, syncMenuRootObject));
            EventBus.TriggerEvent(new TelemetryOpenPanelFromSyncMenuEvent(TelemetryOpenPanelFromSyncMenuEvent.PanelType.VirtualDesktop, 0));
        }

        protected override void ClosePanel(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSDesktopViewerPanelButtonMenuController)}::{nameof(ClosePanel)}]");
            isOpen = false;
            // Closing raises the same event with the same arguments as OpenPanel; only isOpen
            // tells the two states apart here.
            EventBus.TriggerEvent(new PDSOpenVirtualDesktopPanelEvent(hand, syncMenuRootObject));
        }

        #endregion

        #region EventBus

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                desktopViewerPanelButtonMenuView.ChangePanelLabelLanguage("STRING_PDS_SyncMenu_RightWing_Desktop");
                desktopViewerPanelButtonMenuView.ChangeReachMaxCapacityLabelLanguage("TBD");
            }
        }

        private void OnClosePanel(PDSClosePanelEvent theEvent)
        {
            if (theEvent.panelType == PDSClosePanelEvent.PanelType.DesktopViewer)
            {
                UnityEngine.Debug.Log($"[{nameof(PDSDesktopViewerPanelButtonMenuController)}::{nameof(OnClosePanel)}] Close desktop viewer");
                isOpen = false;
                desktopViewerPanelButtonMenuView.SetBoardSelected(false);
            }
        }

        #endregion
    }
}
