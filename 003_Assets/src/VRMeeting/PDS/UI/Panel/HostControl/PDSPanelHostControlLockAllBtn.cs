/*
 * Adds a third, partial-lock state to the lock button. Two extra state objects are toggled by the
 * overridden UpdateBtnState together with the inherited ones, and which object shows still depends
 * on host mode, hover and btnState.
 */
using CommonComponent;
using VRMeeting.HostControl;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.PDS.UI.Panel.HostControl
{
    public class PDSPanelHostControlLockAllBtn : PDSPanelHostControlLockBtn
    {
        [SerializeField] protected GameObject partialLockedStateObj;
        [SerializeField] protected GameObject partialLockedHoverStateObj;

        protected override void UpdateBtnState(bool isHover)
        {
            // Outside host mode, and only when a disabled look is assigned, every active look is
            // hidden and a disabled one is shown; partial lock shares the disabled-locked look
            // with full lock.
            if (!isHostMode && disableStateObj != null)
            {
                normalStateObj.SetActive(false);
                hoverStateObj.SetActive(false);
                lockedStateObj.SetActive(false);
                lockedHoverStateObj.SetActive(false);
                partialLockedStateObj.SetActive(false);
                partialLockedHoverStateObj.SetActive(false);
                disableStateObj.SetActive(btnState == BtnState.Normal);
                disableLockedStateObj.SetActive(btnState == BtnState.Locked || btnState == BtnState.PartialLock);
                return;
			}

            // While hovered, the hover variant of whichever of the three states is current is
            // shown, and both disabled looks are hidden.
            if (isHover)
            {
                normalStateObj.SetActive(false);
                hoverStateObj.SetActive(btnState == BtnState.Normal);
                lockedStateObj.SetActive(false);
                lockedHoverStateObj.SetActive(btnState == BtnState.Locked);
                partialLockedStateObj.SetActive(false);
                partialLockedHoverStateObj.SetActive(btnState == BtnState.PartialLock);

                if (disableStateObj != null)
                {
                    disableStateObj.SetActive(false);
                }
				
                if (disableLockedStateObj != null)
                {
                    disableLockedStateObj.SetActive(false);
                }
            }
            
            else
            {
                normalStateObj.SetActive(btnState == BtnState.Normal);
                hoverStateObj.SetActive(false);
                lockedStateObj.SetActive(btnState == BtnState.Locked);
                lockedHoverStateObj.SetActive(false);
                partialLockedStateObj.SetActive(btnState == BtnState.PartialLock);
                partialLockedHoverStateObj.SetActive(false);

                if (disableStateObj != null)
                {
                    disableStateObj.SetActive(false);
                }
                
                if (disableLockedStateObj != null)
                {
                    disableLockedStateObj.SetActive(false);
                }
            }
        }

        public void SetPartialLocked(bool isPartialLock)
        {
            // Clearing partial lock always returns to Normal, even if the button was Locked
            // before; IsLocked stays false during PartialLock because it tests for Locked only.
            btnState = isPartialLock ? BtnState.PartialLock : BtnState.Normal;
            // Redraws in the non-hover look even if a hand is still hovering.
            UpdateBtnState(false);
        }
    }
}
