/*
 * Shows a flat content window's action buttons and transform manipulator while a hand hovers over
 * the window, its buttons or the manipulator, and hides them five seconds after the hover ends.
 * Every enter handler cancels any pending hide before showing, and every exit handler restarts the
 * single shared delayHideCoroutine. All of these handlers do nothing while the controller reports
 * dragging. What appears depends on the window data's lock state, so SetTransformManipulator and
 * SetParentWindowData must both be called before hovering shows anything.
 */
using CommonComponent;
using VRMeeting.PDS.UI.Panel;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PdsFlatUiContentWindowBaseView : MonoBehaviour
    {
        [SerializeField] private PdsFlatUiContentWindowBaseController controller;
        [SerializeField] private InteractButton unflatBtn;
        [SerializeField] private InteractButton lockBtn;
        [SerializeField] private InteractButton removeBtn;
        [SerializeField] private InteractButton unlockBtn;
        [SerializeField] private Collider hoverCollider;

        protected PDSTransformManipulater transformManipulatorRef;
        protected Data.PublishedContentWindowData parentWindowDataRef;

        private Coroutine delayHideCoroutine;

        /// <summary>
        /// Each Show method tolerates an unassigned button and calls SetActive only when the
        /// requested state differs from the current one.
        /// </summary>
        public virtual void ShowUnFlatBtn(bool inShow)
        {
            if (null != unflatBtn && inShow != unflatBtn.gameObject.activeSelf)
            {
                unflatBtn.gameObject.SetActive(inShow);
            }
        }

        public virtual void ShowLockBtn(bool inShow)
        {
            if (null != lockBtn && inShow != lockBtn.gameObject.activeSelf)
            {
                lockBtn.gameObject.SetActive(inShow);
            }
        }

        public virtual void ShowRemoveBtn(bool inShow)
        {
            if (null != removeBtn && inShow != removeBtn.gameObject.activeSelf)
            {
                removeBtn.gameObject.SetActive(inShow);
            }
        }

        public virtual void ShowUnlockBtn(bool inShow)
        {
            if (null != unlockBtn && inShow != unlockBtn.gameObject.activeSelf)
            {
                unlockBtn.gameObject.SetActive(inShow);
            }
        }

        /// <summary>
        /// Turns the hover collider's enabled flag on or off; a missing collider is ignored.
        /// </summary>
        public virtual void SetEnableHoverCollider(bool inEnable)
        {
            if (null != hoverCollider)
            {
                hoverCollider.enabled = inEnable;
            }
        }

        public virtual void OnFirstHandHoverEnter(Hand inHand, InputInfo inInputInfo)
        {
            // Hover changes during a drag are ignored entirely, so neither a show nor a hide is
            // scheduled.
            if (controller.IsDragging)
            {
                return;
            }
            if (null != delayHideCoroutine)
            {
                StopCoroutine(delayHideCoroutine);
                delayHideCoroutine = null;
            }
            ShowBtnsAndTransformManipulator();
        }

        public virtual void OnLastHandHoverExit(Hand inHand, InputInfo inInputInfo)
        {
            if (controller.IsDragging)
            {
                return;
            }
            if (null != delayHideCoroutine)
            {
                StopCoroutine(delayHideCoroutine);
                delayHideCoroutine = null;
            }
            // Any earlier timer is stopped first so only one hide countdown exists; leaving again
            // restarts the full five seconds.
            delayHideCoroutine = StartCoroutine(DelayHideBtnsAndTransformManipulator());
        }

        public virtual void OnFirstHandHoverOnBtnEnter(Hand inHand, InputInfo inInputInfo)
        {
            if (controller.IsDragging)
            {
                return;
            }
            if (null != delayHideCoroutine)
            {
                StopCoroutine(delayHideCoroutine);
                delayHideCoroutine = null;
            }
            ShowBtnsAndTransformManipulator();
        }

        public virtual void OnLastHandHoverOnBtnExit(Hand inHand, InputInfo inInputInfo)
        {
            if (controller.IsDragging)
            {
                return;
            }
            if (null != delayHideCoroutine)
            {
                StopCoroutine(delayHideCoroutine);
                delayHideCoroutine = null;
            }
            delayHideCoroutine = StartCoroutine(DelayHideBtnsAndTransformManipulator());
        }

        public virtual void OnFirstHandHoverEnterForTransformManipulator(Hand inHand, InputInfo inInputInfo)
        {
            if (controller.IsDragging)
            {
                return;
            }
            StopDelayHideBtnsAndTransformManipulatorCoroutine();
            ShowBtnsAndTransformManipulator();
        }

        public virtual void OnLastHandHoverExitForTransformManipulator(Hand inHand, InputInfo inInputInfo)
        {
            if (controller.IsDragging)
            {
                return;
            }
            StopDelayHideBtnsAndTransformManipulatorCoroutine();
            delayHideCoroutine = StartCoroutine(DelayHideBtnsAndTransformManipulator());
        }

        /// <summary>
        /// Accumulates scaled frame time, so the countdown pauses while Time.timeScale is zero; at
        /// 60 frames per second it ends after about 300 frames.
        /// </summary>
        private IEnumerator DelayHideBtnsAndTransformManipulator()
        {
            float tempTimer = 0;

            while (tempTimer < 5f)
            {
                tempTimer += Time.deltaTime;
                yield return null;
            }
            HideBtnsAndTransformManipulator();
        }

        /// <summary>
        /// Stored only as a reference; showing and hiding both do nothing until it is set.
        /// </summary>
        public void SetTransformManipulator(PDSTransformManipulater inManipulator)
        {
            transformManipulatorRef = inManipulator;
        }

        /// <summary>
        /// Its isLocked flag is read at each show, so a lock change takes effect on the next hover.
        /// </summary>
        public void SetParentWindowData(Data.PublishedContentWindowData inData)
        {
            parentWindowDataRef = inData;
        }

        /// <summary>
        /// Does nothing, not even hide the buttons, when no manipulator has been set.
        /// </summary>
        public void HideBtnsAndTransformManipulator()
        {
            if (null != transformManipulatorRef)
            {
                ShowUnFlatBtn(false);
                ShowLockBtn(false);
                ShowRemoveBtn(false);
                ShowUnlockBtn(false);

                transformManipulatorRef.ShowLines(false);
                transformManipulatorRef.ShowVisual(false);
            }
        }

        private void ShowBtnsAndTransformManipulator()
        {
            if (null != parentWindowDataRef)
            {
                // A locked window offers only the unlock button and the manipulator lines; the
                // manipulator visual is left in whatever state it had.
                if (parentWindowDataRef.isLocked)
                {
                    if (null != transformManipulatorRef)
                    {
                        ShowUnFlatBtn(false);
                        ShowLockBtn(false);
                        ShowRemoveBtn(false);

                        ShowUnlockBtn(true);

                        transformManipulatorRef.ShowLines(true);
                    }
                }
                else
                {
                    if (null != transformManipulatorRef)
                    {
                        // An unlocked window shows the unflatten, lock and remove buttons plus
                        // both the lines and the visual.
                        ShowUnFlatBtn(true);
                        ShowLockBtn(true);
                        ShowRemoveBtn(true);

                        ShowUnlockBtn(false);

                        transformManipulatorRef.ShowLines(true);
                        transformManipulatorRef.ShowVisual(true);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no hide is pending; clearing the field lets later checks see that no
        /// timer is running.
        /// </summary>
        public void StopDelayHideBtnsAndTransformManipulatorCoroutine()
        {
            if (null != delayHideCoroutine)
            {
                StopCoroutine(delayHideCoroutine);
                delayHideCoroutine = null;
            }
        }
    }
}
