using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// View of the conference call panel: the button that starts a conference call and the warning dialog
    /// shown when no desktop can be shared.
    /// </summary>
    public class PDSPanelConferenceCallView : MonoBehaviour
    {
        [SerializeField]
        private InteractButton conCallButton;

        [SerializeField]
        private GameObject warningDialog;

        /// <summary>
        /// Does nothing when no button is assigned in the inspector.
        /// </summary>
        public void SetConCallButtonEnable(bool inEnable)
        {
            if (null != conCallButton)
            {
                conCallButton.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Does nothing when no dialog is assigned; otherwise shows or hides the dialog object.
        /// </summary>
        public void ShowWarningDialog(bool inShow)
        {
            if (null != warningDialog)
            {
                warningDialog.SetActive(inShow);
            }
        }
    }
}
