/*
 * Polls both controllers on each Update and raises per-hand and two-handed button events, then
 * turns touch-pad movement into smoothed swipe events. CheckButtonPressing fires the inherited
 * single-hand press events and gathers six per-hand flags. CheckBothButtonPressEvents combines
 * those flags into both-hand events. CheckSwipeEvents runs once per hand, each with its own
 * touch-point and delta histories. Depending on swipeEventType, it emits either an x/y delta or an
 * angular delta, each passed through a five-sample moving average.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    public sealed class DirectInteractable : IInteractable<ButtonPressEvent, ButtonBothPressEvent>
    {
        /// <summary>
        /// Chooses which swipe event CheckSwipeEvents raises; NoSwipeEvent, the default, skips
        /// touch-pad tracking entirely.
        /// </summary>
        public enum SwipeEventType
        {
            HorizontalAndVerticalSwipe                   = 0,
            ClockwiseAndCounterClockWiseSwipe            = 1,
            NoSwipeEvent                                 = 2
        }

        public HVSwipeEvent     horizontalAndVerticalSwipeEvent;
        public CircularSwipeEvent             circularSwipeEvent;
        public SwipeEventType swipeEventType = SwipeEventType.NoSwipeEvent;

        /// <summary>
        /// Caps touchPoints; only the newest entry is read, so the oldest is dropped from the front
        /// once the list holds more than 10.
        /// </summary>
        private const int               MaxTouchPointSize = 10;
        /// <summary>
        /// Per-hand histories: earlier touch points and the raw deltas fed to the moving average,
        /// all cleared when that hand's touch goes down.
        /// </summary>
        private       List<Vector2>     rightTouchPoints  = new List<Vector2>();
        private       List<Vector2>     rightDeltaXYs     = new List<Vector2>();
        private       List<float>       rightDeltaAngles  = new List<float>();
        private       List<Vector2>     leftTouchPoints   = new List<Vector2>();
        private       List<Vector2>     leftDeltaXYs      = new List<Vector2>();
        private       List<float>       leftDeltaAngles   = new List<float>();
        /// <summary>
        /// Number of deltas averaged; until this many have been collected, deltas pass through
        /// unchanged.
        /// </summary>
        private const int               MovingAverageSize = 5;

        private void CheckBothButtonPressEvents(bool leftPressDown,
                                                bool leftPress,
                                                bool leftPressUp,
                                                bool rightPressDown,
                                                bool rightPress,
                                                bool rightPressUp)
        {
            // Both-down fires when both buttons go down in the same frame, or when one goes down
            // while the other reports held.
            if (leftPressDown & rightPressDown || leftPressDown & rightPress ||
                leftPress     & rightPressDown)
            {
                buttonBothPressDownEvents.Invoke();
            }

            if (leftPress & rightPress)
            {
                buttonBothPressEvents.Invoke();
            }

            // Both-up mirrors both-down: both released together, or one released while the other
            // is still reported held.
            if (leftPressUp & rightPressUp || leftPressUp & rightPress ||
                leftPress   & rightPressUp)
            {
                buttonBothPressUpEvents.Invoke();
            }
        }

        private void CheckButtonPressing()
        {
            bool leftPressDown        = false;
            bool leftPress            = false;
            bool leftPressUp          = false;
            bool rightPressDown       = false;
            bool rightPress           = false;
            bool rightPressUp         = false;

            if (GetLeftControllerButtonPressDown())
            {
                leftPressDown = true;
                buttonPressDownEvents.Invoke(Hand.LEFT);
            }

            if (GetLeftControllerButtonPress())
            {
                leftPress = true;
                buttonPressEvents.Invoke(Hand.LEFT);
            }

            if (GetLeftControllerButtonPressUp())
            {
                leftPressUp = true;
                buttonPressUpEvents.Invoke(Hand.LEFT);
            }

            if (GetRightControllerButtonPressDown())
            {
                rightPressDown = true;
                buttonPressDownEvents.Invoke(Hand.RIGHT);
            }

            if (GetRightControllerButtonPress())
            {
                rightPress = true;
                buttonPressEvents.Invoke(Hand.RIGHT);
            }

            if (GetRightControllerButtonPressUp())
            {
                rightPressUp = true;
                buttonPressUpEvents.Invoke(Hand.RIGHT);
            }

            // All six flags are gathered first so the both-hand check sees both hands' state from
            // the same Update.
            CheckBothButtonPressEvents(leftPressDown,
                                       leftPress,
                                       leftPressUp,
                                       rightPressDown,
                                       rightPress,
                                       rightPressUp);
        }

        private void GetPolarCoordinate(Vector2 point, out float r, out float angle)
        {
            // r is the distance from the origin; Atan2 gives degrees in (-180, 180], measured from
            // the positive x axis.
            r = Mathf.Sqrt(point.x * point.x + point.y * point.y);

            angle = Mathf.Atan2(point.y, point.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Appends value; once five deltas exist, it replaces value with the mean of the last five
        /// and drops the oldest, so four stay stored between calls. Example: stored 1,2,3,4 plus a
        /// new 5 gives 3 and leaves 2,3,4,5.
        /// </summary>
        private void GetRunningAverage(ref List<Vector2> deltas, ref Vector2 value)
        {
            deltas.Add(value);

            if (deltas.Count < MovingAverageSize)
            {
                return;
            }

            Vector2 sum = Vector2.zero;
            for (int i = deltas.Count - MovingAverageSize; i < deltas.Count; i++)
            {
                sum += deltas[i];
            }

            value = sum / MovingAverageSize;
            deltas.RemoveAt(0);
        }

        /// <summary>
        /// Float form of the same moving average, used for angular deltas.
        /// </summary>
        private void GetRunningAverage(ref List<float> deltas, ref float value)
        {
            deltas.Add(value);

            if (deltas.Count < MovingAverageSize)
            {
                return;
            }

            float sum = 0.0f;
            for (int i = deltas.Count - MovingAverageSize; i < deltas.Count; i++)
            {
                sum += deltas[i];
            }

            value = sum / MovingAverageSize;
            deltas.RemoveAt(0);
        }

        private void CheckSwipeEvents(Hand hand,
                                      ref List<Vector2> touchPoints,
                                      ref List<Vector2> deltaXYs,
                                      ref List<float> deltaAngles)
        {
            if (swipeEventType == SwipeEventType.NoSwipeEvent)
            {
                return;
            }
            // Touch down starts a new gesture; since touchPoints is then empty, the first touched
            // frame only records a point and raises no event.
            if (VRSystem.instance.Input.GetTouchDown(ButtonId.TOUCH_PAD, hand)) {
                touchPoints.Clear();
                deltaXYs.Clear();
                deltaAngles.Clear();
            }

            if (VRSystem.instance.Input.GetTouch(ButtonId.TOUCH_PAD, hand))
            {
                Vector2 lastTouchPoint = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(hand);
                // A delta needs a previous point, so events start from the second touched frame.
                if (touchPoints.Count > 0)
                {
                    if (swipeEventType == SwipeEventType.HorizontalAndVerticalSwipe) {
                        // Difference from the previous frame's point, smoothed before the event is
                        // raised.
                        Vector2 deltaXY = lastTouchPoint - touchPoints[touchPoints.Count - 1];

                        GetRunningAverage(ref deltaXYs, ref deltaXY);
                        horizontalAndVerticalSwipeEvent.Invoke(hand, deltaXY.x, deltaXY.y);
                    }
                    else if(swipeEventType == SwipeEventType.ClockwiseAndCounterClockWiseSwipe){
                        float r1;
                        float angle1;
                        GetPolarCoordinate(touchPoints[touchPoints.Count - 1], out r1, out angle1);

                        float r2;
                        float angle2;
                        GetPolarCoordinate(lastTouchPoint, out r2, out angle2);

                        // Atan2 jumps from 180 to -180 across the negative x axis; when the two
                        // points straddle it, one angle gets 360 added so the delta stays small.
                        // Example: angle1 = -170 and angle2 = 170 make angle1 190 and the delta
                        // -20 rather than 340.
                        if (angle1 >= -180.0f && angle1 <= -90.0f && angle2 <= 180.0f && angle2 > 90.0f)
                        {
                            angle1 += 360.0f;
                        }
                        else if (angle2 >= -180.0f && angle2 <= -90.0f && angle1 <= 180.0f && angle1 > 90.0f)
                        {
                            angle2 += 360.0f;
                        }

                        // Positive when the angle grows from the previous point to the current
                        // one.
                        float deltaAngle =  angle2 - angle1;
                        GetRunningAverage(ref deltaAngles, ref deltaAngle);
                        circularSwipeEvent.Invoke(hand, deltaAngle);
                    }
                }

                // The current point is stored after the delta, so the next frame compares against
                // it.
                touchPoints.Add(lastTouchPoint);
                if (touchPoints.Count > MaxTouchPointSize) {
                    touchPoints.RemoveAt(0);
                }
            }
        }

        private void CheckSwipeEvents()
        {
            // Each hand passes its own lists, so left and right gestures never mix.
            CheckSwipeEvents(Hand.RIGHT, ref rightTouchPoints, ref rightDeltaXYs, ref rightDeltaAngles);
            CheckSwipeEvents(Hand.LEFT, ref leftTouchPoints, ref leftDeltaXYs, ref leftDeltaAngles);
        }

        /// <summary>
        /// Buttons are checked before swipes; the two steps share no state.
        /// </summary>
        private void Update()
        {
            CheckButtonPressing();
            CheckSwipeEvents();
        }
    }
}
