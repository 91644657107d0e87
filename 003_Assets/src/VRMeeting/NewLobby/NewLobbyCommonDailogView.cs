using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// New lobby common dialog view: a title, a content text and up to two buttons.
    /// </summary>
    public class NewLobbyCommonDailogView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI contentText = null;
        [SerializeField] private GameObject confirmBtn = null;
        [SerializeField] private TextMeshProUGUI confirmBtnText = null;
        [SerializeField] private GameObject cancelBtn = null;
        [SerializeField] private TextMeshProUGUI cancelBtnText = null;

        /// <summary>
        /// Each text setter skips an unassigned text field.
        /// </summary>
        public void SetTitleText(string text)
        {
            if (titleText != null)
                titleText.text = text;
        }

        public void SetContentText(string text)
        {
            if (contentText != null)
                contentText.text = text;
        }

        public void SetConfirmBtnText(string text)
        {
            if (confirmBtnText != null)
                confirmBtnText.text = text;
        }

        public void SetCancelBtnText(string text)
        {
            if (cancelBtnText != null)
                cancelBtnText.text = text;
        }

        public void SetConfirmBtnActive(bool value)
        {
            SetActive(confirmBtn, value);
        }

        public void SetCancelBtnActive(bool value)
        {
            SetActive(cancelBtn, value);
        }

        /// <summary>
        /// The SetActive call is skipped when the object is already in the wanted state.
        /// </summary>
        private void SetActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }
}
