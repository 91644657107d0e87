/*
 * Controls the file browser button in the sync menu, in the same way as the desktop viewer button.
 * The base class toggle calls OpenPanel or ClosePanel, which flip the shared static isOpen flag
 * and raise PDSOpenFileBrowserPanelEvent. When the browser closes by other means, a
 * PDSClosePanelEvent for it clears the flag and the button highlight. A language setting change
 * reloads the label.
 */
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Panel
{
    public class PDSFilePanelButtonMenuController : PDSIPanelButtonMenuController
    {
        /// <summary>
        /// Static, so all instances share it; it is reset to false in each Awake and read by
        /// IsPanelOpened to decide between opening and closing.
        /// </summary>
        public static bool isOpen;
        private PDSFilePanelButtonMenuView filePanelButtonMenuView;

        protected override void Awake()
        {
            base.Awake();

            isOpen = false;
            // Needs SetMenuView to have assigned the view during base.Awake; otherwise the field
            // is null and this call throws.
            filePanelButtonMenuView.ChangePanelLabelLanguage("STRING_PDS_SyncMenu_RightWing_FileBrowser");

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
            filePanelButtonMenuView = view as PDSFilePanelButtonMenuView;
        }

        protected override bool IsPanelOpened()
        {
            return isOpen;
        }

        protected override void OpenPanel(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSFilePanelButtonMenuController)}::{nameof(OpenPanel)}] {nameof(syncMenuRootObject)}: {syncMenuRootObject.name}");
            isOpen = true;
            // The two trailing arguments are null when the browser is opened from the sync menu;
            // ClosePanel sends the identical event.
            EventBus.TriggerEvent(new PDSOpenFileBrowserPanelEvent(hand, syncMenuRootObject, null, null));
            EventBus.TriggerEvent(new TelemetryOpenPanelFromSyncMenuEvent(TelemetryOpenPanelFromSyncMenuEvent.PanelType.File, 0));
        }

        protected override void ClosePanel(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSFilePanelButtonMenuController)}::{nameof(ClosePanel)}]");
            isOpen = false;
            EventBus.TriggerEvent(new PDSOpenFileBrowserPanelEvent(hand, syncMenuRootObject, null, null));
        }

        #endregion

        #region EventBus

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                filePanelButtonMenuView.ChangePanelLabelLanguage("STRING_PDS_SyncMenu_RightWing_FileBrowser");
            }
        }

        private void OnClosePanel(PDSClosePanelEvent theEvent)
        {
            if (theEvent.panelType == PDSClosePanelEvent.PanelType.FileBrowser)
            {
                UnityEngine.Debug.Log($"[{nameof(PDSFilePanelButtonMenuController)}::{nameof(OnClosePanel)}] Close file browser");
                // Keeps the flag in step when the browser is closed elsewhere, so the next button
                // press opens rather than closes.
                isOpen = false;
                filePanelButtonMenuView.SetBoardSelected(false);
            }
        }

        #endregion
    }
}
