/*
 * Confirmation dialog shown before entering a room from the map. SetRoomInformation stores the
 * room name and portal data and fills in the localized texts. The texts are also refreshed on
 * enable and whenever the language setting changes. Enter raises an open-portal event posed at the
 * dialog and then asks the room info panel to close. Cancel just deactivates the dialog, and the
 * toggle saves the user's choice to skip this dialog next time.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Altatro.Events;

namespace VRMeeting.Altatro.Portal
{
    public class AltatroPortalRoomInfoDecisionDialog : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI contentText;
        [SerializeField]
        private TextMeshProUGUI cancelButtonText;
        [SerializeField]
        private TextMeshProUGUI enterButtonText;
        [SerializeField]
        private TextMeshProUGUI dontShowAgainText;
        [SerializeField]
        private AltatroPortalRoomInfoLoadingScreen portalRoomInfoLoadingScreen;

        private string roomToken;
        private string roomName;
        /// <summary>
        /// Source of the room identity copied into the open-portal event; it must be set through
        /// SetRoomInformation before Enter is clicked.
        /// </summary>
        private AltatroSuperAppPortalModel portalData;

        private void OnEnable()
        {
            // On first enable this can run before SetRoomInformation, while roomName is still
            // null, and string.Format then inserts an empty string in its place.
            ChangeLanguage();
            CommonComponent.EventBus.StartListeningEvent(new CommonComponent.Callback<PDSSettingsChangedEvent>(OnLanguageSettingsChanged));
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent(new CommonComponent.Callback<PDSSettingsChangedEvent>(OnLanguageSettingsChanged));
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only language changes refresh the texts; any other settings change is ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[AltatroPortalRoomInfoDecisionDialog::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        private void ChangeLanguage()
        {
            // The title and content templates take the room name as their single format argument.
            titleText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"), roomName);
            contentText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"), roomName);
            cancelButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_CancelButton");
            enterButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton");
            dontShowAgainText.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_DontShow");
        }

        public void SetRoomInformation(string inRoomToken, string inRoomName, AltatroSuperAppPortalModel inPortalData)
        {
            roomToken = inRoomToken;
            roomName = inRoomName;
            portalData = inPortalData;
            // Refreshes right away, so the dialog shows the new room name even if it is already
            // enabled.
            ChangeLanguage();
        }

        public void OnEnterButtonClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoDecisionDialog::OnEnterButtonClicked]");
            // A new model is built instead of passing portalData on. Room id, token, password and
            // scene key are copied, while the open position and rotation come from this dialog's
            // transform.
            CommonComponent.EventBus.TriggerEvent(new AltatroOpenSuperAppPortalEvent(
                      new AltatroSuperAppPortalModel()
                      {
                          RoomId = portalData.RoomId,
                          RoomToken = portalData.RoomToken,
                          Password = portalData.Password,
                          sceneKey = portalData.sceneKey,
                          OpenOnPosition = this.transform.position,
                          OpenOnRotation = this.transform.rotation.eulerAngles,
                      }, "", null));
            // Raised after the open event, so the portal request goes out before the info panel
            // hides.
            CommonComponent.EventBus.TriggerEvent(new CloseAltatroPortalRoomInfoPanelEvent()); // close meeting info after portal premission given
        }

        public void OnCancelButtonClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoDecisionDialog::OnCancelButtonClicked]");
            // Only this dialog is hidden; the room info panel stays open.
            this.gameObject.SetActive(false);
        }

        public void OnToggleUnchecked()
        {
            Debug.Log("[AltatroPortalRoomInfoDecisionDialog::OnToggleUnchecked]");
            // Clearing the flag means the dialog will be shown again. The change is saved to the
            // server right away with no completion callback.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog = false;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
        }

        public void OnToggleChecked()
        {
            Debug.Log("[AltatroPortalRoomInfoDecisionDialog::OnToggleChecked]");
            // Setting the flag records that the user wants to skip this confirmation, and it is
            // saved the same way.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
        }
    }
}
