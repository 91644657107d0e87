/*
 * Walks the user through height calibration, standing first and then sitting if
 * IsCalibrateSittingPose is set, and reports each step through the public callbacks. Open builds
 * two linked states and enters the standing one, and Update forwards every frame to the current
 * state. A state waits until the user looks at the target and presses a trigger or pinches while
 * no button is hovered. It then fires its measuring callback, waits two seconds, fires its
 * confirmed callback and moves on. Moving to null ends the flow.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Calibration menu controller.
    /// </summary>
    public class CalibrationMenuController : MenuController
    {
        // Menu view.
        private CalibrationMenuView calibrationMenuView = null;
        
        /// <summary>
        /// The Measuring callbacks fire at the press, and the Confirmed callbacks fire two seconds
        /// later when the state completes.
        /// </summary>
        public Action OnStandingPoseConfirmedCallback { get; set; } = null;
        public Action OnSittingPoseConfirmedCallback { get; set; } = null;
        public Action OnMeasuringStandingHeightCallback { get; set; } = null;
        public Action OnMeasuringSittingHeightCallback { get; set; } = null;
        /// <summary>
        /// Fires only while the sitting state is current; neither skip nor cancel changes the state
        /// itself.
        /// </summary>
        public Action OnSkipMeasuringSittingHeightCallback { get; set; } = null;
        public Action OnCalibrationCanceledCallback { get; set; } = null;

        /// <summary>
        /// Read when the standing state is entered inside Open, so it must be set before Open is
        /// called.
        /// </summary>
        public bool IsCalibrateSittingPose { get; set; }
        /// <summary>
        /// Buttons currently hovered by either hand. Example: left enters (1), right enters (2),
        /// left exits (1); presses stay ignored until the right hand exits and the count is 0.
        /// </summary>
        private int buttonHoverCount;

        // State machine
        private MenuState curState;
        /// <summary>
        /// New instances are built on each Open, so per-state fields start fresh on every run.
        /// </summary>
        private MenuState calibrateStandingState;
        private MenuState calibrateSittingState;

        public void OnButtonHoverEnter(Hand hand, InputInfo info)
        {
            buttonHoverCount++;
        }

        public void OnButtonHoverExit(Hand hand, InputInfo info)
        {
            buttonHoverCount--;
            // A negative count would later read 0 while a button is hovered and let presses
            // through, so it is clamped.
            if (buttonHoverCount < 0)
            {
                Debug.LogError("[CalibrationMenuController::OnButtonHoverExit] buttonHoverCount < 0. Force to set it as 0. Hand: " + hand);
                buttonHoverCount = 0;
            }
        }

        public void OnSkipButtonPressed()
        {
            // The type check keeps skip from acting during standing calibration.
            if (curState is CalibrateSittingState)
            {
                OnSkipMeasuringSittingHeightCallback?.Invoke();
            }
        }

        public void OnCancelButtonPressed()
        {
            OnCalibrationCanceledCallback?.Invoke();
        }

        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
            
            // Init state machine.
            calibrateSittingState = new CalibrateSittingState(this, calibrationMenuView, null);
            // Built last to first so the standing state can hold the sitting state as its next;
            // sitting's next is null, which ends the flow.
            calibrateStandingState = new CalibrateStandingState(this, calibrationMenuView, calibrateSittingState);

            // Start with stand calibration.
            SetState(calibrateStandingState);
        }

        /// <summary>
        /// Init menu view.
        /// </summary>
        /// /// <param name="view">The generated menu view.</param>
        protected override void SetMenuView(MenuView view)
        {
            calibrationMenuView = view as CalibrationMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        private bool IsCalibrationButtonPressDown()
        {
            // True on the frame a trigger is pressed on either controller or a pinch starts on
            // either tracked hand, but only when no button is hovered, so pressing a menu button
            // does not also confirm calibration.
            return ((VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.LEFT) || VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.RIGHT)
                || HandTrackingSystem.instance.Input.GetPinchDown(Hand.LEFT) || HandTrackingSystem.instance.Input.GetPinchDown(Hand.RIGHT))
                && buttonHoverCount == 0);
        }

        private void OnEnable()
        {
            var isSupportHandTracking = HandTrackingSystem.ActiveMode != HandTrackingSystem.HandTrackingSystemActiveMode.None;
            Debug.Log("[CalibrationMenuController::OnEnable] isSupportHandTracking:" + isSupportHandTracking);
            calibrationMenuView.SetHandTrackingInstructionEnable(isSupportHandTracking);
            calibrationMenuView.ChangeLanguage();
            // Reset on each enable so a count left from an earlier showing cannot block presses.
            buttonHoverCount = 0;
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        protected override void Awake()
        {
            base.Awake();
            calibrationMenuView.SetControllerTexture();
        }

        private void Update()
        {
            // Does nothing before Open or after the last state hands over to null.
            if (curState != null)
                curState.StateUpdate();
        }

        #region State Machine

        /// <summary>
        /// The old state exits before the new one enters, and curState changes only after
        /// StateEnter returns, so code called from StateEnter still sees the old state. Null just
        /// exits the current state.
        /// </summary>
        private void SetState(MenuState state)
        {
            if (curState != null)
                curState.StateExit();

            if (state != null)
                state.StateEnter();

            curState = state;
        }

        /// <summary>
        /// Holds the controller, its view and the state that follows. GoToNextState switches to
        /// that link, so the order is fixed when the states are built.
        /// </summary>
        private abstract class MenuState
        {
            protected CalibrationMenuController menuController;
            protected CalibrationMenuView menuView;
            protected MenuState nextState;

            public MenuState(CalibrationMenuController menuController, CalibrationMenuView menuView, MenuState nextState)
            {
                this.menuController = menuController;
                this.menuView = menuView;
                this.nextState = nextState;
            }
            public virtual void StateEnter() { }
            public virtual void StateUpdate() { }
            public virtual void StateExit() { }

            protected void GoToNextState()
            {
                menuController.SetState(nextState);
            }
        }

        private abstract class CalibrateState : MenuState
        {
            public CalibrateState(CalibrationMenuController menuController, CalibrationMenuView menuView, MenuState nextState)
                : base(menuController, menuView, nextState)
            {
            }

            /// <summary>
            /// Set once a press is accepted; from then on StateUpdate does nothing, so a second
            /// press during the wait is ignored.
            /// </summary>
            private bool isCalibrationConfirmed;
            /// <summary>
            /// Last frame's gaze result, used so the enter and leave focus calls fire once per
            /// change instead of every frame.
            /// </summary>
            private bool isPrevLookingAtTarget = false;

            public override void StateEnter()
            {
                isCalibrationConfirmed = false;
                ResetCalibrationView();
            }

            public override void StateUpdate()
            {
                if (isCalibrationConfirmed == false)
                {
                    menuView.UpdateView();

                    if (menuView.IsLookingAtTarget)
                    {
                        if (!isPrevLookingAtTarget)
                        {
                            menuView.OnEnterFocusingAtTarget();
                        }

                        if (menuController.IsCalibrationButtonPressDown())
                        {
                            OnCalibrationButtonPressed();

                            // Finished this menu state.
                            menuView.ShowControllerInstructionPassIcon();
                            menuView.HideAllButtons();
                            isCalibrationConfirmed = true;

                            // States are not MonoBehaviours, so the delay runs as a coroutine on
                            // the controller.
                            menuController.StartCoroutine(ShowSuccessMenu(() =>
                            {
                                OnCalibrationComplete();
                            }));
                        }
                    }
                    else
                    {
                        if (isPrevLookingAtTarget)
                        {
                            menuView.OnLeaveFocusingAtTarget();
                        }
                    }

                    isPrevLookingAtTarget = menuView.IsLookingAtTarget;
                }
            }

            protected abstract void ResetCalibrationView();
            protected abstract void OnCalibrationButtonPressed();
            protected abstract void OnCalibrationComplete();
            protected abstract IEnumerator ShowSuccessMenu(System.Action callback);
        }

        private class CalibrateStandingState : CalibrateState
        {
            public CalibrateStandingState(CalibrationMenuController menuController, CalibrationMenuView menuView, MenuState nextState)
                : base(menuController, menuView, nextState)
            {
            }

            public override void StateEnter()
            {
                base.StateEnter();
                menuView.SetSkipButtonActive(false);
                // Cancel appears only when AppFlowUtils.IsSecondTimeUser returns true; skip never
                // appears while standing.
                menuView.SetCancelButtonActive(AppFlowUtils.IsSecondTimeUser());
            }

            protected override void ResetCalibrationView()
            {
                menuView.ResetViewForStandingCalibration();

                // Example: with IsCalibrateSittingPose false, a press fires the standing measuring
                // callback, and two seconds later the confirmed callback fires and GoToNextState
                // calls SetState(null), so sitting is never entered.
                if (menuController.IsCalibrateSittingPose == false)
                {
                    // Skip calibrating sitting pose.
                    nextState = null;
                }
            }

            protected override void OnCalibrationButtonPressed()
            {
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                EventBus.TriggerEvent(new PlayCompletionSoundEvent());
                menuController.OnMeasuringStandingHeightCallback?.Invoke();
            }

            protected override void OnCalibrationComplete()
            {
                menuController.OnStandingPoseConfirmedCallback?.Invoke();
                GoToNextState();
            }

            protected override IEnumerator ShowSuccessMenu(System.Action callback)
            {
                // WaitForSeconds uses scaled time, so the wait stretches or halts with
                // Time.timeScale.
                yield return new WaitForSeconds(2);
                callback?.Invoke();
            }
        }

        private class CalibrateSittingState : CalibrateState
        {
            public CalibrateSittingState(CalibrationMenuController menuController, CalibrationMenuView menuView, MenuState nextState)
                : base(menuController, menuView, nextState)
            {
            }

            public override void StateEnter()
            {
                base.StateEnter();
                // Skip is shown and cancel hidden, the reverse of the standing state.
                menuView.SetSkipButtonActive(true);
                menuView.SetCancelButtonActive(false);
            }

            protected override void ResetCalibrationView()
            {
                menuView.ResetViewForSittingCalibration();
            }

            protected override void OnCalibrationButtonPressed()
            {
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                EventBus.TriggerEvent(new PlayCompletionSoundEvent());
                menuController.OnMeasuringSittingHeightCallback?.Invoke();
            }

            protected override void OnCalibrationComplete()
            {
                menuController.OnSittingPoseConfirmedCallback?.Invoke();
                // nextState is null here, so this ends the state machine and leaves Update idle.
                GoToNextState();
            }

            protected override IEnumerator ShowSuccessMenu(System.Action callback)
            {
                yield return new WaitForSeconds(2);
                callback?.Invoke();
            }
        }
        #endregion
    }
}
