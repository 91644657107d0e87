/*
 * Wraps the select-organization dialog's objects so the controller can show or hide the dialog,
 * enable its Confirm button and reach the parent for new items. Each setter returns early when its
 * reference is unassigned or already in the requested state.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.UsersProfile.UI
{
    /// <summary>
    /// Manage the UI of Select Org Dialog.
    /// </summary>
    public class SelectOrgDialogView : MonoBehaviour
    {
        [SerializeField] private GameObject dialogRoot;
        [SerializeField] private Transform orgItemRoot;
        [SerializeField] private InteractButton confirmBtn;

        public void SetDialogActive(bool isActive)
        {
            if (dialogRoot == null || (dialogRoot.activeSelf == isActive))
            {
                return;
            }
            dialogRoot.SetActive(isActive);
        }

        public void SetConfirmBtnEnable(bool isEnable)
        {
            if(confirmBtn == null || (confirmBtn.IsEnable == isEnable))
            {
                return;
            }

            // Both the button state and its collider change, so a disabled Confirm also loses its
            // collider.
            confirmBtn.SetBtnEnable(isEnable);
            confirmBtn.SetColliderEnable(isEnable);
        }

        public Transform OrgItemRoot
        {
            get { return orgItemRoot; }
        }

        public bool IsDialogActive
        {
            // Reports false when dialogRoot is unassigned.
            get { return (dialogRoot != null) && (dialogRoot.activeSelf); }
        }
    }
}
