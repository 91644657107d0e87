using TMPro;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The host code dialogs of the host control panel: the dialog to type the host code in (with its error
    /// message and the overlay shown while the code is checked) and the dialog to confirm becoming a host.
    /// </summary>
    public class PDSPanelHostCodeDialogView : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector; every show or hide goes through SetActive below, so an
        /// unassigned reference is skipped.
        /// </summary>
        [SerializeField]
        private GameObject inputCodeDialog;

        [SerializeField]
        private GameObject confirmHostDialog;

        [SerializeField]
        private TMP_InputField hostCodeInputField;

        // Shown around the input field while it has the keyboard focus.
        [SerializeField]
        private GameObject inputFieldFocusFrame;

        [SerializeField]
        private GameObject errorMsg;

        // Blocks the dialog while the typed code is being checked.
        [SerializeField]
        private GameObject overlay;

        /// <summary>
        /// Never null: SetInputText stores an empty string in place of null, so HostCode can be
        /// read without a null check.
        /// </summary>
        private string hostCode = string.Empty;

        public string HostCode
        {
            get { return hostCode; }
        }

        public void OpenInputCodeDialog()
        {
            SetActive(inputCodeDialog, true);
        }

        public void CloseInputCodeDialog()
        {
            // The overlay is hidden along with the dialog, so reopening it never starts out
            // blocked by an earlier check.
            SetActive(inputCodeDialog, false);
            SetActive(overlay, false);
        }

        public void OpenConfirmHostDialog()
        {
            SetActive(confirmHostDialog, true);
        }

        public void CloseConfirmHostDialog()
        {
            SetActive(confirmHostDialog, false);
        }

        public void ShowErrorMsg(bool inShow)
        {
            SetActive(errorMsg, inShow);
        }

        public void SetOverlayActive(bool inActive)
        {
            SetActive(overlay, inActive);
        }

        public void SetInputFieldFocus(bool inFocus)
        {
            SetActive(inputFieldFocusFrame, inFocus);
        }

        public void SetInputText(string inText)
        {
            // A null argument clears both the stored code and the input field text.
            hostCode = null == inText ? string.Empty : inText;
            if (null != hostCodeInputField)
            {
                hostCodeInputField.text = hostCode;
            }
        }

        private static void SetActive(GameObject inObj, bool inActive)
        {
            if (null != inObj)
            {
                inObj.SetActive(inActive);
            }
        }
    }
}
