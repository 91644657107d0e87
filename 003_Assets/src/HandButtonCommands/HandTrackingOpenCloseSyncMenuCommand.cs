using System;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using VRMeeting.Commands;

namespace HandButtonCommands
{
    /// <summary>
    /// Opens or closes the sync menu with a hand gesture: the gesture has to be held for a while (the progress
    /// bar of the logo on the palm fills up), then the callback is called once.
    /// </summary>
    public class HandTrackingOpenCloseSyncMenuCommand : GestureCommand
    {
        /// <summary>
        /// Seconds the gesture has to be held. Zero or less fills the bar on the first frame.
        /// </summary>
        private readonly float holdSeconds;
        private readonly Action<Hand> onGestureHeld;

        private float heldTime = 0f;
        private bool isTriggered = false;
        private bool isShowingLogo = false;

        /// <summary> How far the gesture has been held, 0 to 1. </summary>
        public float Progress { get; private set; }

        /// <summary> Where the logo and its progress bar are shown: above the palm of the left hand. </summary>
        public Vector3 LogoPosition { get; private set; }
        public Quaternion LogoRotation { get; private set; } = Quaternion.identity;

        public HandTrackingOpenCloseSyncMenuCommand(float inHoldSeconds, Action<Hand> inOnGestureHeld)
        {
            holdSeconds = inHoldSeconds;
            onGestureHeld = inOnGestureHeld;
        }

        public bool IsShowingLogo()
        {
            return isShowingLogo;
        }

        public void ShowLogo()
        {
            isShowingLogo = true;
            ResetProgress();
            UpdateProgressBarPositionAndRotation();
        }

        public void HideLogo()
        {
            isShowingLogo = false;
            ResetProgress();
        }

        public void UpdateProgressBarPositionAndRotation()
        {
            if (null == HandTrackingSystem.instance)
            {
                return;
            }

            // The logo always follows the left hand, whichever hand made the gesture.
            IHandTrackingHandManager handManager = HandTrackingSystem.instance.LeftHandManager;
            if (null == handManager || null == handManager.HandObj || !handManager.IsHandDetected)
            {
                // With no hand detected the last position and rotation are kept.
                return;
            }

            Transform handTransform = handManager.HandObj.transform;
            // The palm faces -up of the hand object.
            LogoPosition = handTransform.position - handTransform.up * 0.05f;
            LogoRotation = handTransform.rotation;
        }

        public override void ExecutePressDown(Hand handId)
        {
            base.ExecutePressDown(handId);
            // Every new press starts from zero.
            ResetProgress();
        }

        public override void ExecutePress(Hand handId)
        {
            // isTriggered makes the callback fire once per press. Only a reset (press down or up,
            // show or hide) arms it again.
            if (isTriggered)
            {
                return;
            }

            heldTime += Time.deltaTime;
            // For example, holdSeconds 2 held for 0.5 s gives 0.25.
            Progress = holdSeconds > 0f ? Mathf.Clamp01(heldTime / holdSeconds) : 1f;
            UpdateProgressBarPositionAndRotation();

            if (Progress >= 1f)
            {
                isTriggered = true;
                onGestureHeld?.Invoke(handId);
            }
        }

        public override void ExecutePressUp(Hand handId)
        {
            ResetProgress();
        }

        private void ResetProgress()
        {
            heldTime = 0f;
            isTriggered = false;
            Progress = 0f;
        }
    }
}
