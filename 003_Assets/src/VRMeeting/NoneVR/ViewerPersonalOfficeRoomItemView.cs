/*
 * Shows an owner name as the title of a personal office room item; each of its text and activation
 * helpers skips null references.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    public class ViewerPersonalOfficeRoomItemView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        /// <summary>
        /// Does nothing, so the title keeps whatever UpdateInfo last wrote into it.
        /// </summary>
        public void OnLanguageChange()
        {
        }
        /// <summary>
        /// Writes ownerName as it is, with no formatting or fallback text.
        /// </summary>
        public void UpdateInfo(string ownerName)
        {
            SetText(titleText, ownerName);
        }
        private void SetText(TextMeshProUGUI textUi, string value)
        {
            if (textUi != null)
            {
                textUi.SetText(value);
            }
        }
        /// <summary>
        /// Shows or hides the GameObject hosting the text, calling SetActive only when the state
        /// changes.
        /// </summary>
        private void SetTextVisible(TextMeshProUGUI textUi, bool value)
        {
            if (textUi != null && textUi.gameObject.activeSelf != value)
            {
                textUi.gameObject.SetActive(value);
            }
        }
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
