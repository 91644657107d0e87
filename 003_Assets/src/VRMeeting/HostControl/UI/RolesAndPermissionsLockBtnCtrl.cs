/*
 * Drives one host-control lock toggle. Switch clicks are forwarded, tagged with this control's
 * command, to a single listener. SetLocked and IsControlable push state into the switch, the
 * optional view and this object's visibility. UpdateBtnState recomputes everything after each
 * change, so the two setters can be called in either order.
 */
using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.HostControl.UI
{
    public class RolesAndPermissionsLockBtnCtrl : MonoBehaviour
    {
        [SerializeField] private RolesAndPermissionsLockBtnView view;
        [SerializeField] private HostControlCommand lockCommand;
        [SerializeField] private SwitchButtonCtrl switchBtn;

        private bool isLock;
        private bool isControlable = true;

        private Action<HostControlCommand, bool> onLockBtnClick;

        public HostControlCommand LockCommand => lockCommand;

        private void Start()
        {
            switchBtn.OnBtnClick = OnBtnClick;
        }

        private void OnBtnClick(bool isEnable)
        {
            onLockBtnClick?.Invoke(lockCommand, isEnable);
        }

        /// <summary>
        /// Replaces any earlier listener rather than adding another.
        /// </summary>
        public void AddEventListener(Action<HostControlCommand, bool> onClick)
        {
            onLockBtnClick = onClick;
        }

        public void SetLocked(bool isLock)
        {
            this.isLock = isLock;
            UpdateBtnState();
        }

        private void UpdateBtnState()
        {
            if (isControlable)
            {
                // Only a controllable button writes the lock into the switch; the view shows it in
                // both branches.
                switchBtn.SetDefaultValue(isLock);
                if(view != null)
                    view.SetLocked(isLock);   
            }
            else
            {
                if(view != null)
                    view.SetLocked(isLock);
            }
            
            bool isVRFunction = VRSystem.instance.IsNonVRMode && IsVRFunctionOnly;
            // The object stays visible when it is controllable, or as a read-only indicator when
            // it is locked and has a view. VR-only commands stay hidden in non-VR mode. Example:
            // not controllable, LockCamera locked, non-VR mode gives false, so the object is
            // hidden.
            var isValid = isControlable || (isLock && view != null && isVRFunction == false);

            if (isValid != gameObject.activeSelf)
                gameObject.SetActive(isValid);

        }

        public bool IsControlable
        {
            set
            {
                isControlable = value;
                UpdateBtnState();
                
                // The view's button root is shown only while the lock can be controlled.
                if(view != null)
                    view.SetBtnRootActive(isControlable);
            }
        }
        private bool IsVRFunctionOnly{
            get{
                return lockCommand == HostControlCommand.LockCamera ||
                       lockCommand == HostControlCommand.LockLaser ||
                       lockCommand == HostControlCommand.LockDrawing||
                       lockCommand == HostControlCommand.LockTeamNote;
            }
        }
        
    }
}
