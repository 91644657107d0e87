/*
 * Drives the personal office list screen through small setters that show or hide panels and
 * buttons, toggle whether a button can be clicked, and set texts. OnLanguageChange reloads the
 * title and the empty-list message from the localization table. Every setter goes through a
 * null-checked helper, so a field left unassigned in the Inspector is skipped without an error.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR {
    public class ViewerPersonalOfficeView : MenuView {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI errorText;
        [SerializeField]
        private GameObject noRoomsPanel;
        [SerializeField]
        private TextMeshProUGUI noRoomsText;
        [SerializeField]
        private GameObject refreshButtonObject;
        [SerializeField]
        private GameObject editButtonObject;
        [SerializeField]
        private Button editButton;
        [SerializeField]
        private GameObject deleteButtonObject;
        [SerializeField]
        private Button deleteButton;
        [SerializeField]
        private GameObject backButtonObject;
        [SerializeField]
        private GameObject editModeOverlay;

        /// <summary>
        /// Only the title and the empty-list text are localized here. The error text keeps whatever
        /// the last SetErrorText call gave it.
        /// </summary>
        public void OnLanguageChange() {
            SetText(titleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_PersonalOffice_List_Title"));
            SetText(noRoomsText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_PersonalOffice_List_Empty"));
        }

        public void SetNoPersonalOfficePanelVisible(bool value) {
            SetGameObjectActive(noRoomsPanel, value);
        }

        public void SetEditButtonVisible(bool value) {
            SetGameObjectActive(editButtonObject, value);
        }

        /// <summary>
        /// This changes only whether the button accepts clicks. Visibility is controlled separately
        /// through editButtonObject, so a button can be shown but disabled.
        /// </summary>
        public void SetEditButtonInteractable(bool value) {
            SetButtonInteractable(editButton, value);
        }

        public void SetDeleteButtonVisible(bool value) {
            SetGameObjectActive(deleteButtonObject, value);
        }

        public void SetDeleteButtonInteractable(bool value) {
            SetButtonInteractable(deleteButton, value);
        }

        public void SetBackButtonVisible(bool value) {
            SetGameObjectActive(backButtonObject, value);
        }

        public void SetRefreshButtonVisible(bool value) {
            SetGameObjectActive(refreshButtonObject, value);
        }

        public void SetErrorText(string value) {
            SetText(errorText, value);
        }

        public void SetEditModeOverlayVisible(bool value) {
            SetGameObjectActive(editModeOverlay, value);
        }

        private void SetText(TextMeshProUGUI textPro, string value) {
            if (null != textPro) textPro.SetText(value);
        }

        private void SetGameObjectActive(GameObject obj, bool value) {
            // The activeSelf check avoids a SetActive call when the object is already in the
            // requested state.
            if (null != obj && value != obj.activeSelf) obj.SetActive(value);
        }

        private void SetButtonInteractable(Button theButton, bool value) {
            // Leaves an unassigned button untouched instead of throwing.
            if (null != theButton) theButton.interactable = value;
        }
    }
}
