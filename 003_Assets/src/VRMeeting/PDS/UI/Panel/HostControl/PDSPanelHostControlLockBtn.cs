/*
 * Implements a pointer-driven button bound to one host-control command, showing normal, hover,
 * locked and disabled looks by switching prebuilt GameObjects on and off. Hover enter and exit
 * redraw the look, and a press hands the button's command to its one registered callback unless
 * the button is disabled. A press does not change the lock state itself: the owner decides and
 * calls SetLocked, which redraws. Setting IsHostMode also redraws, and outside host mode the
 * disabled looks take over when they are assigned.
 */
using System;
using CommonComponent;
using VRMeeting.HostControl;
using UnityEngine;
using VRMeeting.UI;
using VRMeeting.Users;

namespace VRMeeting.PDS.UI.Panel.HostControl
{
    public class PDSPanelHostControlLockBtn : PointableWidget
    {
        [SerializeField] protected GameObject normalStateObj;
        [SerializeField] protected GameObject hoverStateObj;
        [SerializeField] protected GameObject lockedStateObj;
        [SerializeField] protected GameObject lockedHoverStateObj;
        [SerializeField] protected GameObject disableStateObj;
        [SerializeField] protected GameObject disableLockedStateObj;
        [SerializeField] protected Collider btnCollider;

        [SerializeField] protected HostControlCommand triggerCommand;
        /// <summary>
        /// Holds one listener; AddEventListener overwrites it.
        /// </summary>
        [SerializeField] protected Action<HostControlCommand> onClickEvent;
        [SerializeField] protected BtnState btnState;

        /// <summary>
        /// Gates OnPressDown; SetEnable also switches the collider on or off to match.
        /// </summary>
        [SerializeField] protected bool isEnable = true;
        /// <summary>
        /// Starts false, so until IsHostMode is set true, a button with a disabled look assigned
        /// shows that look.
        /// </summary>
        protected bool isHostMode;

        public override void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInputInfo)
        {
            base.OnEverySingleHandHoverEnter(inHand, inInputInfo);
            UpdateBtnState(true);
        }

        public override void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInputInfo)
        {
            base.OnEverySingleHandHoverExit(inHand, inInputInfo);
            UpdateBtnState(false);
        }

        protected virtual void UpdateBtnState(bool isHover)
        {
            // Only disableStateObj decides whether this branch runs, so a prefab that assigns it
            // must assign disableLockedStateObj as well.
            if (!isHostMode && disableStateObj != null)
            {
                normalStateObj.SetActive(false);
                hoverStateObj.SetActive(false);
                lockedStateObj.SetActive(false);
                lockedHoverStateObj.SetActive(false);
                disableStateObj.SetActive(btnState == BtnState.Normal);
                disableLockedStateObj.SetActive(btnState == BtnState.Locked);
                return;
			}
            
            // Reached in host mode or when no disabled look is assigned: shows the hover or plain
            // variant of the current state and hides both disabled looks.
            if (isHover)
            {
                normalStateObj.SetActive(false);
                hoverStateObj.SetActive(btnState == BtnState.Normal);
                lockedStateObj.SetActive(false);
                lockedHoverStateObj.SetActive(btnState == BtnState.Locked);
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

        public void OnPressDown(Hand hand, InputInfo info)
        {
            // A disabled button ignores the press without any feedback.
            if (!isEnable) return;
            onClickEvent.Invoke(triggerCommand);
        }

        public void SetEnable(bool isEnable)
        {
            this.isEnable = isEnable;
            if (btnCollider != null)
            {
                btnCollider.enabled = isEnable;
            }
        }
        
        public void SetLocked(bool isLock)
        {
            // Any other current state, such as a partial lock, is replaced by Locked or Normal.
            btnState = isLock ? BtnState.Locked : BtnState.Normal;
            UpdateBtnState(false);
        }

        public void AddEventListener(Action<HostControlCommand> clickEvent)
        {
            onClickEvent = clickEvent;
        }
        
        public HostControlCommand TriggerCommand => triggerCommand;

        /// <summary>
        /// Only Locked counts; Normal and every other state read as unlocked.
        /// </summary>
        public bool IsLocked => btnState == BtnState.Locked;

        /// <summary>
        /// Write-only; each set redraws the button in the non-hover look.
        /// </summary>
        public bool IsHostMode
        {
            set
            {
                isHostMode = value;
                UpdateBtnState(false);
            }
        }
    }
}
