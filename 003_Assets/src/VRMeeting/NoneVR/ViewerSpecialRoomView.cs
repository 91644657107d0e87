/*
 * Updates the special room list screen, which has three sets of title, error and join-button
 * widgets: a default set and portrait and landscape sets. A language change re-localizes all three
 * sets. The error and join setters pick the set from the current UI platform: on iPad they update
 * both the portrait and landscape widgets, so both orientations stay in sync; on any other
 * platform they update only the default set. Every widget access is null-checked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR {
    public class ViewerSpecialRoomView : MenuView {
        [SerializeField]
        private TextMeshProUGUI specialRoomListTitle;
        [SerializeField]
        private TextMeshProUGUI errorMsgText;
        [SerializeField]
        private Button joinButton;
        [SerializeField]
        private TextMeshProUGUI joinButtonText;

        /// <summary>
        /// The portrait and landscape sets are used only when the platform is iPad.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI portraitSpecialRoomListTitle;
        [SerializeField]
        private TextMeshProUGUI portraitErrorMsgText;
        [SerializeField]
        private Button portraitJoinButton;
        [SerializeField]
        private TextMeshProUGUI portraitJoinButtonText;

        [SerializeField]
        private TextMeshProUGUI landscapeSpecialRoomListTitle;
        [SerializeField]
        private TextMeshProUGUI landscapeErrorMsgText;
        [SerializeField]
        private Button landscapeJoinButton;
        [SerializeField]
        private TextMeshProUGUI landscapeJoinButtonText;

        public void OnLanguageChange() {
            UpdateTextByLocalization(specialRoomListTitle, "STRING_LobbyUI_SpecialEvents_Title");
            UpdateTextByLocalization(joinButtonText, "STRING_Viewer_RoomLoginMenu_Btn_Join");

            UpdateTextByLocalization(portraitSpecialRoomListTitle, "STRING_LobbyUI_SpecialEvents_Title");
            UpdateTextByLocalization(portraitJoinButtonText, "STRING_Viewer_RoomLoginMenu_Btn_Join");

            UpdateTextByLocalization(landscapeSpecialRoomListTitle, "STRING_LobbyUI_SpecialEvents_Title");
            UpdateTextByLocalization(landscapeJoinButtonText, "STRING_Viewer_RoomLoginMenu_Btn_Join");
        }

        public void SetErrorMessageText(string value) {
            // On iPad both orientation variants are written, so the text is already correct after
            // a rotation.
            if (ViewerModeUiPlatform.Ipad == VRMeeting2DMenuManager.UiPlatform) {
                SetText(portraitErrorMsgText, value);
                SetText(landscapeErrorMsgText, value);
            } else {
                SetText(errorMsgText, value);
            }
        }

        public void SetErrorMessageVisible(bool value) {
            if (ViewerModeUiPlatform.Ipad == VRMeeting2DMenuManager.UiPlatform) {
                SetTextActive(portraitErrorMsgText, value);
                SetTextActive(landscapeErrorMsgText, value);
            } else {
                SetTextActive(errorMsgText, value);
            }
        }

        public void SetJoinButtonInteractable(bool value) {
            if (ViewerModeUiPlatform.Ipad == VRMeeting2DMenuManager.UiPlatform) {
                SetButtonInteractable(portraitJoinButton, value);
                SetButtonInteractable(landscapeJoinButton, value);
            } else {
                SetButtonInteractable(joinButton, value);
            }
        }

        private void UpdateTextByLocalization(TextMeshProUGUI textPro, string localizationKey) {
            // Unlike the other views, this returns early when the LanguageManager instance is
            // missing, so calling it before localization is ready leaves the text unchanged.
            if (null == SmartLocalization.LanguageManager.Instance) {
                return;
            }
            if (null == textPro) {
                return;
            }

            textPro.text = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
        }

        private void SetButtonInteractable(Button theButton, bool value) {
            if (null != theButton) theButton.interactable = value;
        }

        private void SetTextActive(TextMeshProUGUI textPro, bool value) {
            if (null != textPro && textPro.gameObject.activeSelf != value) textPro.gameObject.SetActive(value);
        }

        private void SetText(TextMeshProUGUI textPro, string value) {
            if (null != textPro) textPro.SetText(value);
        }
    }
}
