using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The "remove all participants" confirm dialog of the host control panel.
    /// </summary>
    public class PDSPanelRemoveParticipantDialogView : MonoBehaviour
    {
        [SerializeField]
        private GameObject dialogRoot;

        public bool IsDialogOpened
        {
            // This uses activeSelf, so it reads open even when a parent is inactive. Without a
            // root it is never open.
            get { return null != dialogRoot && dialogRoot.activeSelf; }
        }

        public void OpenDialog()
        {
            SetDialogActive(true);
        }

        public void CloseDialog()
        {
            SetDialogActive(false);
        }

        private void SetDialogActive(bool inActive)
        {
            if (null != dialogRoot)
            {
                dialogRoot.SetActive(inActive);
            }
        }
    }
}
