/*
 * Controls the host controls button in the sync menu. SetMenuView applies the static DisableButton
 * flag, which PDSSyncMenuFunctionSettings sets from outside, to the view's Disabled property. The
 * base toggle then calls OpenPanel or ClosePanel, which flip the static isOpen flag and raise
 * OpenRolesAndPermissionPanelEvent. A PDSClosePanelEvent for the host control panel resets the
 * flag and highlight, and language changes reload the label.
 */
using CommonComponent;
using System;
using VRMeeting.Events;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Panel
{
    public class PDSHostControlPanelButtonMenuController : PDSIPanelButtonMenuController
    {
        /// <summary>
        /// Read only in SetMenuView, so a change takes effect on a view only when one is next
        /// assigned, not on one already set.
        /// </summary>
        public static Boolean DisableButton = false;
        /// <summary>
        /// Shared by all instances and reset to false whenever one wakes.
        /// </summary>
        public static Boolean isOpen;
        private PDSHostControlPanelButtonMenuView hostControlPanelButtonMenuView;

        protected override void Awake()
        {
            base.Awake();

            isOpen = false;
            // Throws if SetMenuView left the view null, which happens when the view is not a
            // PDSHostControlPanelButtonMenuView.
            hostControlPanelButtonMenuView.ChangePanelLabelLanguage("STRING_PDS_SyncMenu_RightWing_HostControls");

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
            hostControlPanelButtonMenuView = view as PDSHostControlPanelButtonMenuView;
            if (hostControlPanelButtonMenuView == null)
            {
                UnityEngine.Debug.Log($"[{nameof(PDSHostControlPanelButtonMenuController)}][{nameof(SetMenuView)}] {nameof(hostControlPanelButtonMenuView)}  NULL");
                // Returns before touching Disabled, so a mismatched view is logged and left as it
                // is.
                return;
            }
            // Disabled's setter also calls SetPanelEnabled(!value), so this branch both records
            // the state and turns the panel on or off.
            if (DisableButton)
            {
                hostControlPanelButtonMenuView.Disabled = true;
            }
            else
            {
                hostControlPanelButtonMenuView.Disabled = false;
            }
        }

        protected override bool IsPanelOpened()
        {
            return isOpen;
        }

        protected override void OpenPanel(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSHostControlPanelButtonMenuController)}::{nameof(OpenPanel)}] {nameof(syncMenuRootObject)}: {syncMenuRootObject.name}");
            isOpen = true;
            EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
            EventBus.TriggerEvent(new TelemetryOpenPanelFromSyncMenuEvent(TelemetryOpenPanelFromSyncMenuEvent.PanelType.RoomInfo, 0));
        }

        protected override void ClosePanel(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSHostControlPanelButtonMenuController)}::{nameof(ClosePanel)}]");
            isOpen = false;
            // OpenRolesAndPermissionPanelEvent carries no arguments, and closing raises it exactly
            // as opening does.
            EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
        }

        #endregion

        #region EventBus

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                hostControlPanelButtonMenuView.ChangePanelLabelLanguage("STRING_PDS_SyncMenu_RightWing_HostControls");
            }
        }

        private void OnClosePanel(PDSClosePanelEvent theEvent)
        {
            if (theEvent.panelType == PDSClosePanelEvent.PanelType.HostControlPanel)
            {
                UnityEngine.Debug.Log($"[{nameof(PDSHostControlPanelButtonMenuController)}::{nameof(OnClosePanel)}] Close host control panel");
                isOpen = false;
                hostControlPanelButtonMenuView.SetBoardSelected(false);
            }
        }

        #endregion
    }
}
