/*
 * Shows one special-room entry whose labels combine localized prefixes with values. SetDisplayMode
 * switches between a title-only line and a detail line with room ID and guest code.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR {
    public class ViewerSpecialRoomItemView : MenuView {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI roomIdText;
        [SerializeField]
        private TextMeshProUGUI hostCodeText;
        [SerializeField]
        private TextMeshProUGUI guestCodeText;

        /// <summary>
        /// Does nothing: the localized prefixes are only picked up on the next UpdateInfo call.
        /// </summary>
        public void OnLanguageChange() {
        }

        /// <summary>
        /// Each label is a localized prefix, a space and the value, for example "&lt;room id
        /// label&gt; 12345". The date argument is not shown anywhere.
        /// </summary>
        public void UpdateInfo(string date, string title, string roomId, string hostCode, string guestCode) {
            SetText(titleText, title);
            SetText(roomIdText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_RoomLoginMenu_InputField_RoomId") + " " + roomId);
            SetText(hostCodeText, $"{SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_HostCode")} {hostCode}");
            SetText(guestCodeText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_Btn_GuestCode") + " " + guestCode);
        }

        /// <summary>
        /// The host code text stays hidden in both modes. Detail mode shows the room ID and guest
        /// code; the other mode shows only the title.
        /// </summary>
        public void SetDisplayMode(bool isDetail) {
            SetTextVisible(titleText, !isDetail);
            SetTextVisible(roomIdText, isDetail);
            SetTextVisible(hostCodeText, false);
            SetTextVisible(guestCodeText, isDetail);
        }

        private void SetText(TextMeshProUGUI textUi, string value) {
            if (null != textUi) textUi.SetText(value);
        }

        private void SetTextVisible(TextMeshProUGUI textUi, bool value) {
            if (null != textUi && textUi.gameObject.activeSelf != value) textUi.gameObject.SetActive(value);
        }
    }
}
