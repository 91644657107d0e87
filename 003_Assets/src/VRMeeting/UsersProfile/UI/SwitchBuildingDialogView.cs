/*
 * Holds the switch-building dialog's root and three text fields, and applies the controller's
 * show, hide and text updates to them. Each setter does nothing when its reference is unassigned.
 * SetDialogActive also skips the call when the root is already in the requested state.
 */
using TMPro;
using UnityEngine;

namespace VRMeeting.UsersProfile.UI
{
    /// <summary>
    /// Manage the UI of SwitchBuildingDialog.
    /// </summary>
    public class SwitchBuildingDialogView : MonoBehaviour
    {
        [SerializeField] private GameObject dialogRoot;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI contentText;
        [SerializeField] private TextMeshProUGUI subContentText;

        public void SetDialogActive(bool isActive)
        {
            if (dialogRoot == null || (dialogRoot.activeSelf == isActive))
            {
                return;
            }
            dialogRoot.SetActive(isActive);
        }

        public void SetTitle(string text)
        {
            if (titleText != null)
            {
                titleText.text = text;
            }
        }

        public void SetContent(string text)
        {
            if (contentText != null)
            {
                contentText.text = text;
            }
        }

        public void SetSubContent(string text)
        {
            if(subContentText != null)
            {
                subContentText.text = text;
            }
        }
    }
}
