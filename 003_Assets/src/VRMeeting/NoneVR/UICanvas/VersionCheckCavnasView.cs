/*
 * Fills in and toggles the parts of a version-check dialog: the title, info and link labels, the
 * confirm and cancel buttons, and a don't-show-again option with a toggle. Each public setter
 * writes its text first, even when hiding, and then shows or hides the element. Unassigned fields
 * are skipped.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public class VersionCheckCavnasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] TextMeshProUGUI titleText;
        [SerializeField] TextMeshProUGUI infoText;
        [SerializeField] TextMeshProUGUI linkText;
        [SerializeField] TextMeshProUGUI confirmBtnText;
        [SerializeField] TextMeshProUGUI cancelBtnText;
        [SerializeField] TextMeshProUGUI dontShowAgainText;

        [SerializeField] GameObject confirmBtnObject;
        [SerializeField] GameObject cancelBtnObject;
        [SerializeField] GameObject dontShowAgainObject;
        [SerializeField] Toggle extendCheckToggle;

        /// <summary>
        /// Title, info and link hide the label's own GameObject, while the button and option
        /// setters below toggle a separate container object.
        /// </summary>
        public void SetTitle(bool isVisible, string value = "")
        {
            SetText(titleText, value);
            SetTextProActive(titleText, isVisible);
        }

        public void SetInfo(bool isVisible, string value = "")
        {
            SetText(infoText, value);
            SetTextProActive(infoText, isVisible);
        }

        public void SetLink(bool isVisible, string value = "")
        {
            SetText(linkText, value);
            SetTextProActive(linkText, isVisible);
        }

        public void SetConfirmButton(bool isVisible, string value = "")
        {
            SetText(confirmBtnText, value);
            SetGameObjectActive(confirmBtnObject, isVisible);
        }

        public void SetCancelButton(bool isVisible, string value = "")
        {
            SetText(cancelBtnText, value);
            SetGameObjectActive(cancelBtnObject, isVisible);
        }

        /// <summary>
        /// Turns the toggle off on every call, so any earlier choice is cleared whenever the option
        /// is set up again, whether it is shown or hidden.
        /// </summary>
        public void SetDontShowAgain(bool isVisible, string value = "")
        {
            SetToogleOn(extendCheckToggle, false);
            SetText(dontShowAgainText, value);
            SetGameObjectActive(dontShowAgainObject, isVisible);
        }

        private void SetToogleOn(Toggle toggle, bool value)
        {
            if (toggle != null)
            {
                toggle.isOn = value;
            }
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }

        /// <summary>
        /// Toggles the GameObject carrying the label, so hiding it also hides that object's
        /// children.
        /// </summary>
        private void SetTextProActive(TextMeshProUGUI textPro, bool value)
        {
            if (textPro != null)
            {
                SetGameObjectActive(textPro.gameObject, value);
            }
        }

        /// <summary>
        /// Calls SetActive only when activeSelf differs from the requested state; null is ignored.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }
    }
}
