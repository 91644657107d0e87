/*
 * Shows or hides the dialog root, doing nothing when no root is assigned or its state already
 * matches.
 */
using UnityEngine;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupPopupDialogView : MonoBehaviour
    {
        [SerializeField] private GameObject dialogRoot;

        public void SetDialogActive(bool isActive)
        {
            if (dialogRoot == null || dialogRoot.activeSelf == isActive)
            {
                return;
            }

            dialogRoot.SetActive(isActive);
        }
    }
}
