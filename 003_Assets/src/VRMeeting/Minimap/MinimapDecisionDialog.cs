using UnityEngine;
using TMPro;
using SmartLocalization;
using VRMeeting.Events.PDS;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.Events;
using VRMeeting.Vfb.Ui.Util;

namespace VRMeeting.Minimap
{
    // Asks the user to confirm entering a room picked on the map.
    public class MinimapDecisionDialog : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI contentText;
        [SerializeField] private TextMeshProUGUI cancelButtonText;
        [SerializeField] private TextMeshProUGUI enterButtonText;
        [SerializeField] private TextMeshProUGUI dontShowAgainText;

        private string roomToken;
        private string roomName;
        private ViverseSuperAppPortalModel portalData;
        private DynamicSessionData ongoingDynamicSessionData;

        /// <summary>
        /// Texts are refreshed on every enable, because language changes are only heard while the
        /// dialog is enabled.
        /// </summary>
        private void OnEnable()
        {
            ChangeLanguage();
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == VRMeeting.SettingsItemId.Language)
            {
                Debug.Log("[MinimapDecisionDialog::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        /// <summary>
        /// Title and content take the room name as format argument {0}. Before SetRoomInformation
        /// the name is null, and string.Format renders a null argument as empty.
        /// </summary>
        private void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"), roomName);
            if (contentText != null)
                contentText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"), roomName);
            if (cancelButtonText != null)
                cancelButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_CancelButton");
            if (enterButtonText != null)
                enterButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton");
            if (dontShowAgainText != null)
                dontShowAgainText.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_DontShow");
        }

        public void SetRoomInformation(string inRoomToken, string inRoomName, ViverseSuperAppPortalModel inPortalData, DynamicSessionData inOngoingDynamicSessionData)
        {
            roomToken = inRoomToken;
            roomName = inRoomName;
            portalData = inPortalData;
            ongoingDynamicSessionData = inOngoingDynamicSessionData;
            // Re-runs the text update so the new room name shows even when the dialog is already
            // enabled.
            ChangeLanguage();
        }

        public void OnEnterButtonClicked()
        {
            Debug.Log("[MinimapDecisionDialog::OnEnterButtonClicked] Room token: " + roomToken);
            // Without portal data there is nothing to open, so the dialog stays open.
            if (portalData == null)
            {
                Debug.LogError("[MinimapDecisionDialog::OnEnterButtonClicked] Portal data is null.");
                return;
            }

            // A new model is filled here, so the open position and rotation written below go into
            // the copy and not into the stored portal data.
            ViverseSuperAppPortalModel portalModel = new ViverseSuperAppPortalModel();
            portalModel.RoomId = portalData.RoomId;
            portalModel.RoomToken = portalData.RoomToken;
            portalModel.Password = portalData.Password;
            portalModel.sceneKey = portalData.sceneKey;
            VfbUiUtil.GetPortalPositionAndRotationForPanel(this.transform, ref portalModel.OpenOnPosition, ref portalModel.OpenOnRotation);

            // The ongoing session, which may be null, travels with the transit event. After that
            // the minimap is closed and this dialog hidden.
            CommonComponent.EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(portalModel, ongoingDynamicSessionData));
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Minimap.CloseMinimapEvent());
            this.gameObject.SetActive(false);
        }

        public void OnCancelButtonClicked()
        {
            Debug.Log("[MinimapDecisionDialog::OnCancelButtonClicked]");
            this.gameObject.SetActive(false);
        }

        public void OnToggleUnchecked()
        {
            Debug.Log("[MinimapDecisionDialog::OnToggleUnchecked]");
            // Stored in personal data and sent to the server with no callback. MinimapGridItem
            // reads this flag to decide whether to skip this dialog.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog = false;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
        }

        public void OnToggleChecked()
        {
            Debug.Log("[MinimapDecisionDialog::OnToggleChecked]");
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
        }
    }
}
