/*
 * Holds the serialized parts of one roles-and-permissions user row and offers guarded setters to
 * show or hide them and to enable or disable the buttons. The show or hide setters do nothing when
 * the reference is unassigned or already in the requested state. The enable setters switch both a
 * button's enabled state and its collider, so a disabled button also stops receiving ray hits.
 * RolesAndPermissionsUserItemCtrl calls these as the user's state changes.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using UnityEngine.UI;

namespace VRMeeting.HostControl.UI
{
    public class RolesAndPermissionsUserItemView : MonoBehaviour
    {
        [SerializeField]
        private GameObject btnRoot;
        /// <summary>
        /// Its active state is what IsControlDialogOpen reports.
        /// </summary>
        [SerializeField]
        private GameObject controlDialogRoot;
        [SerializeField]
        private InteractButton userItemBtn;
        [SerializeField]
        private InteractButton statusBtn;
        [SerializeField]
        private InteractButton moreBtn;
        [SerializeField]
        private InteractButton openDialogBtn;
        [SerializeField]
        private InteractButton assignCoOwnerBtn;
        [SerializeField]
        private InteractButton removeCoOwnerBtn;
        [SerializeField]
        private InteractButton kickUserBtn;
        [SerializeField]
        private Image micNormalIcon;
        [SerializeField]
        private Image micMuteIcon;
        [SerializeField]
        private GameObject micIconRoot;

        /// <summary>
        /// Returns early if unassigned or unchanged, so repeated calls skip SetActive; the other
        /// show or hide setters follow the same pattern.
        /// </summary>
        public void SetBtnRootActive(bool isActive)
        {
            if (null == this.btnRoot)
            {
                return;
            }
            if (this.btnRoot.activeSelf == isActive)
            {
                return;
            }

            this.btnRoot.SetActive(isActive);
        }
        public void SetControlDialogRootActive(bool isActive)
        {
            if (null == this.controlDialogRoot)
            {
                return;
            }
            if (this.controlDialogRoot.activeSelf == isActive)
            {
                return;
            }

            this.controlDialogRoot.SetActive(isActive);
        }

        public void SetOpenDialogBtnActive(bool isActive)
        {
            if (null == this.openDialogBtn)
            {
                return;
            }
            if (this.openDialogBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            this.openDialogBtn.gameObject.SetActive(isActive);
        }
        public void SetAssignCoOwnerBtnActive(bool isActive)
        {
            if (null == this.assignCoOwnerBtn)
            {
                return;
            }
            if (this.assignCoOwnerBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            this.assignCoOwnerBtn.gameObject.SetActive(isActive);
        }
        public void SetRemoveCoOwnerBtnActive(bool isActive)
        {
            if (null == this.removeCoOwnerBtn)
            {
                return;
            }
            if (this.removeCoOwnerBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            this.removeCoOwnerBtn.gameObject.SetActive(isActive);
        }
        public void SetKickUserBtnActive(bool isActive)
        {
            if (null == this.kickUserBtn)
            {
                return;
            }
            if (this.kickUserBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            this.kickUserBtn.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Compares against the button's own IsEnable rather than a cached flag. On a change it
        /// updates both the visual state and the collider so the two stay in step.
        /// </summary>
        public void SetUserItemBtnEnable(bool isEnable)
        {
            if (null == this.userItemBtn)
            {
                return;
            }
            if (userItemBtn.IsEnable == isEnable)
            {
                return;
            }

            this.userItemBtn.SetBtnEnable(isEnable);
            this.userItemBtn.SetColliderEnable(isEnable);
        }
        /// <summary>
        /// Same guard and dual update as the item button.
        /// </summary>
        public void SetStatusBtnEnable(bool isEnable)
        {
            if (null == this.statusBtn)
            {
                return;
            }
            if (statusBtn.IsEnable == isEnable)
            {
                return;
            }

            this.statusBtn.SetBtnEnable(isEnable);
            this.statusBtn.SetColliderEnable(isEnable);
        }
        /// <summary>
        /// Same guard and dual update as the item button.
        /// </summary>
        public void SetMoreBtnEnable(bool isEnable)
        {
            if (null == this.moreBtn)
            {
                return;
            }
            if (moreBtn.IsEnable == isEnable)
            {
                return;
            }

            this.moreBtn.SetBtnEnable(isEnable);
            this.moreBtn.SetColliderEnable(isEnable);
        }

        /// <summary>
        /// The normal and mute icons are toggled separately; the caller is responsible for keeping
        /// exactly one visible.
        /// </summary>
        public void SetMicIconActive(bool isActive)
        {
            if(null == this.micNormalIcon)
            {
                return;
            }
            if(this.micNormalIcon.gameObject.activeSelf == isActive)
            {
                return;
            }

            this.micNormalIcon.gameObject.SetActive(isActive);
        }
        public void SetMuteIconActive(bool isActive)
        {
            if (null == this.micMuteIcon)
            {
                return;
            }
            if (this.micMuteIcon.gameObject.activeSelf == isActive)
            {
                return;
            }

            this.micMuteIcon.gameObject.SetActive(isActive);
        }
        /// <summary>
        /// Hiding this root hides both icons, whatever their own active state.
        /// </summary>
        public void SetMicIconRootActive(bool isActive)
        {
            if(null == this.micIconRoot)
            {
                return;
            }
            if(this.micIconRoot.activeSelf == isActive)
            {
                return;
            }
            this.micIconRoot.SetActive(isActive);
        }

        /// <summary>
        /// False when the dialog is unassigned, so callers treat a missing dialog as closed.
        /// </summary>
        public bool IsControlDialogOpen
        { get { return null != this.controlDialogRoot && this.controlDialogRoot.activeSelf; } }
    }
}
