using System;
using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary>
    /// The trigger (or pinch) of the hand holding the laser pen: the laser shoots while it is held
    /// (or, reversed, while it is released). Pause ends the shot and ignores the trigger until Resume.
    /// </summary>
    public class TriggerLaserPenCommand : Command
    {
        /// <summary>
        /// When true, the laser shoots while the trigger is released and stops while it is held.
        /// </summary>
        public bool reverseLaserPenShootBehavior = false;

        public Action<bool> OpenLeftHandLaserPenCallback;
        public Action<bool> CloseLeftHandLaserPenCallback;
        public Action<bool> ShowLeftHandLaserPenCallback;
        public Action<bool> OpenRightHandLaserPenCallback;
        public Action<bool> CloseRightHandLaserPenCallback;
        public Action<bool> ShowRightHandLaserPenCallback;

        public Action<bool> LeftTouchingCallback;
        public Action<bool> RightTouchingCallback;

        public LaserPen SelfLeftLaserPen;
        public LaserPen SelfRightLaserPen;

        private bool isPaused;

        public bool IsPaused => isPaused;

        /// <summary>
        /// Shows the pen and sets shooting to the opposite of the reverse flag: normal mode opens
        /// the laser for the hold, reversed mode closes it.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            // While paused, presses are dropped. After Resume, a release can therefore arrive with
            // no matching press.
            if (isPaused)
            {
                return;
            }
            Touching(handId, true);
            Show(handId, true);
            Shoot(handId, !reverseLaserPenShootBehavior);
        }

        /// <summary>
        /// Undoes the press: normal mode closes the laser, reversed mode reopens it. The pen is
        /// left shown.
        /// </summary>
        public override void ExecutePressUp(Hand handId)
        {
            if (isPaused)
            {
                return;
            }
            Touching(handId, false);
            Shoot(handId, reverseLaserPenShootBehavior);
        }

        /// <summary>
        /// Closes every pen that exists, whatever the mode, so nothing shoots while paused. A
        /// second call does nothing.
        /// </summary>
        public void Pause()
        {
            if (isPaused)
            {
                return;
            }
            isPaused = true;
            // stop a shot that is going on
            if (SelfLeftLaserPen != null)
            {
                Touching(Hand.LEFT, false);
                Shoot(Hand.LEFT, false);
            }
            if (SelfRightLaserPen != null)
            {
                Touching(Hand.RIGHT, false);
                Shoot(Hand.RIGHT, false);
            }
        }

        /// <summary>
        /// Reopens only in reversed mode, where idle means shooting. In normal mode the laser waits
        /// for the next press. There is no paused check, so a call while not paused still reopens
        /// reversed pens.
        /// </summary>
        public void Resume()
        {
            isPaused = false;
            if (reverseLaserPenShootBehavior)
            {
                if (SelfLeftLaserPen != null)
                {
                    Shoot(Hand.LEFT, true);
                }
                if (SelfRightLaserPen != null)
                {
                    Shoot(Hand.RIGHT, true);
                }
            }
        }

        private void Shoot(Hand handId, bool open)
        {
            // Every open and close raised here is for the local user's own pen.
            bool isSelf = true;
            // Any hand other than LEFT is treated as the right hand, here and in Show and
            // Touching.
            if (handId == Hand.LEFT)
            {
                if (open) OpenLeftHandLaserPenCallback?.Invoke(isSelf);
                else CloseLeftHandLaserPenCallback?.Invoke(isSelf);
            }
            else
            {
                if (open) OpenRightHandLaserPenCallback?.Invoke(isSelf);
                else CloseRightHandLaserPenCallback?.Invoke(isSelf);
            }
        }

        private void Show(Hand handId, bool show)
        {
            if (handId == Hand.LEFT)
            {
                ShowLeftHandLaserPenCallback?.Invoke(show);
            }
            else
            {
                ShowRightHandLaserPenCallback?.Invoke(show);
            }
        }

        private void Touching(Hand handId, bool isTouching)
        {
            if (handId == Hand.LEFT)
            {
                LeftTouchingCallback?.Invoke(isTouching);
            }
            else
            {
                RightTouchingCallback?.Invoke(isTouching);
            }
        }
    }
}
