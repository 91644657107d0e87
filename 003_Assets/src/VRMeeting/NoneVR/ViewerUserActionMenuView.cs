/*
 * Controls a per-user action menu with a name, snapshot image, private-talk button and pin toggle.
 * The pin label is chosen from two cached strings based on the stored pinned state. Both
 * SetPinnedMode and OnLanguageChange re-render it, so the label stays correct whichever one is
 * called last. The menu root can be moved 80 units sideways.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR {
    public class ViewerUserActionMenuView : MenuView {
        [SerializeField]
        private GameObject actionMenuRoot;
        [SerializeField]
        private RectTransform menuRootRect;
        [SerializeField]
        private TextMeshProUGUI userNameText;
        [SerializeField]
        private TextMeshProUGUI privateTalkButtonText;
        [SerializeField]
        private TextMeshProUGUI pinButtonText;
        [SerializeField]
        private Button privateTalkButton;
        [SerializeField]
        private Button pinButton;
        [SerializeField]
        private Image actionMenuSnapshotImage;

        /// <summary>
        /// These are hard-coded fallbacks until the first OnLanguageChange replaces them with
        /// localized values. Caching them lets SetPinnedMode update the label without a lookup.
        /// </summary>
        private string pingString = "Pin";
        private string unpinString = "Unpin";
        /// <summary>
        /// The pinned state is remembered so that a later language change shows the matching label,
        /// Unpin when true and Pin when false.
        /// </summary>
        private bool isPinned = false;

        public GameObject MenuRoot {
            get {
                return actionMenuRoot;
            }
        }

        public void OnLanguageChange() {
            pingString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_ParticipantList_Pin_btn");
            unpinString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_ParticipantList_Unpin_btn");

            SetText(privateTalkButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_ParticipantList_PrivateTalk_BtnHnit"));
            // Uses the freshly loaded strings together with the stored pinned state.
            SetText(pinButtonText, (true == isPinned ? unpinString : pingString));
        }

        public void SetUiVisible(bool value) {
            SetGameObjectActive(actionMenuRoot, value);
        }

        public void SetName(string data) {
            SetText(userNameText, data);
        }

        public void SetSnapshot(Material mat) {
            SetImageMaterial(actionMenuSnapshotImage, mat);
        }

        public void SetPrivateTalkButtonInteractable(bool value) {
            // The property is assigned only when the value differs, and an unassigned button is
            // skipped.
            if (null != privateTalkButton && privateTalkButton.interactable != value) privateTalkButton.interactable = value;
        }

        public void SetPinButtonInteractable(bool value) {
            if (null != pinButton && pinButton.interactable != value) pinButton.interactable = value;
        }

        public void SetPinnedMode(bool value) {
            isPinned = value;
            SetText(pinButtonText, (true == isPinned ? unpinString : pingString));
        }

        /// <summary>
        /// With no argument or false the root sits at its anchor; true shifts it to x = 80, y = 0.
        /// The call does nothing if menuRootRect is unassigned.
        /// </summary>
        public void SetRootAnchorOffset(bool bNeedOffset = false) {
            if (null != menuRootRect) {
                if (false == bNeedOffset) {
                    menuRootRect.anchoredPosition = Vector2.zero;
                } else {
                    menuRootRect.anchoredPosition = new Vector2(80.0f, 0.0f);
                }
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value) {
            if (null != obj && value != obj.activeSelf) obj.SetActive(value);
        }

        private void SetText(TextMeshProUGUI textUi, string value) {
            if (null != textUi) textUi.SetText(value);
        }

        private void SetImageMaterial(Image img, Material mat) {
            if (null != img) img.material = mat;
        }
    }
}
