using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    // One user in the viewer's user / private talk list: snapshot, name, marks and the private talk button hint.
    public class ViewerPrivateTalkUserItemView : MenuView
    {
        [SerializeField] private TextMeshProUGUI userNameText = null;
        [SerializeField] private Image snapshotImage = null;
        [SerializeField] private GameObject pinIcon = null;
        [SerializeField] private GameObject presenterIcon = null;
        [SerializeField] private GameObject modelOwnerIcon = null;
        [SerializeField] private GameObject speakingRoot = null;
        [SerializeField] private GameObject privateTalkButtonHintRoot = null;
        [SerializeField] private TextMeshProUGUI privateTalkButtonHintText = null;

        /// <summary>
        /// Only the hint text is localised here. The user name is set as given.
        /// </summary>
        public void OnLanguageChange()
        {
            SetText(privateTalkButtonHintText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_ParticipantList_PrivateTalk_BtnHnit"));
        }

        public void SetUserName(string userName)
        {
            SetText(userNameText, userName);
        }

        public void SetSnapshotMaterial(Material mat)
        {
            if (snapshotImage != null)
            {
                snapshotImage.material = mat;
            }
        }

        /// <summary>
        /// Returns the material currently on the Image, which may be shared with other objects.
        /// </summary>
        public Material GetProfileSnapshotMaterial()
        {
            return snapshotImage != null ? snapshotImage.material : null;
        }

        public void SetPinIconVisible(bool value)
        {
            SetGameObjectActive(pinIcon, value);
        }

        public void SetPresenterIconVisible(bool value)
        {
            SetGameObjectActive(presenterIcon, value);
        }

        public void SetModelOwnerVisible(bool value)
        {
            SetGameObjectActive(modelOwnerIcon, value);
        }

        public void SetSpeaking(bool value)
        {
            SetGameObjectActive(speakingRoot, value);
        }

        public void SetPrivateTalkButtonHintTextVisible(bool value)
        {
            // Falls back to the hint text's own object when no hint root is set. With neither set,
            // nothing changes.
            SetGameObjectActive(privateTalkButtonHintRoot != null ? privateTalkButtonHintRoot : (privateTalkButtonHintText != null ? privateTalkButtonHintText.gameObject : null), value);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (null != obj && value != obj.activeSelf) obj.SetActive(value);
        }

        private void SetText(TextMeshProUGUI textUi, string value)
        {
            if (null != textUi) textUi.SetText(value);
        }
    }
}
