/*
 * Writes caller-supplied strings directly into the dialog's four labels and shows or hides its
 * cancel button. Each setter checks its serialized reference first and does nothing if it is not
 * assigned, so a prefab without a label or without a cancel button still works.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VRMeeting.Menu;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookCommonDialogView : MenuView
    {
        [SerializeField]
        TextMeshProUGUI titleText = null;
        [SerializeField]
        TextMeshProUGUI messageText = null;
        [SerializeField]
        TextMeshProUGUI confirmButtonText = null;
        [SerializeField]
        TextMeshProUGUI cancelButtonText = null;
        [SerializeField]
        GameObject cancelButton = null;

        /// <summary>
        /// The body is empty: this view holds no keys to resolve again, so its text changes only
        /// through the setters.
        /// </summary>
        public void ChangeLanguage()
        {
        }

        public void SetTitle(
            string title)
        {
            if (titleText != null)
            {
                titleText.text = title;
            }
        }

        public void SetMessage(
            string message)
        {
            if (messageText != null)
            {
                messageText.text = message;
            }
        }

        public void SetConfirmButtonText(
            string buttonText)
        {
            if (confirmButtonText != null)
            {
                confirmButtonText.text = buttonText;
            }
        }

        public void SetCancelButtonText(
            string buttonText)
        {
            if (cancelButtonText != null)
            {
                cancelButtonText.text = buttonText;
            }
        }

        public void EnableCancelButton(
            bool enable)
        {
            if (cancelButton != null)
            {
                // SetActive acts on the whole button object, so its label and any children are
                // hidden or shown along with it.
                cancelButton.SetActive(enable);
            }
        }
    }
}
