using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Commands;

namespace VRMeeting.HandTracking
{
    /// <summary>
    /// Watches one hand gesture of the given hand(s) each frame and runs a command on it:
    /// press down when the gesture is made, press while it is held, press up when it is released.
    /// </summary>
    public class GestureChecker
    {
        public enum HandMode
        {
            Left = 0,
            Right,
            Both,
        }

        public enum HandOrientation
        {
            Any = 0,
        }

        readonly GestureType gestureType;
        readonly HandMode handMode;
        readonly HandOrientation handOrientation;
        readonly Command command;

        bool leftMatched;
        bool rightMatched;

        public GestureChecker(GestureType gestureType, HandMode handMode, HandOrientation handOrientation, Command command)
        {
            this.gestureType = gestureType;
            this.handMode = handMode;
            this.handOrientation = handOrientation;
            this.command = command;
        }

        public Command Command => command;

        /// <summary> Checks the gesture of the hands this frame and runs the command. </summary>
        public void Check()
        {
            // Both runs left then right, each with its own matched flag, so one frame can send
            // events for both hands.
            if (handMode == HandMode.Left || handMode == HandMode.Both)
            {
                Check(Hand.LEFT, HandTrackingSystem.instance.LeftHandManager, ref leftMatched);
            }
            if (handMode == HandMode.Right || handMode == HandMode.Both)
            {
                Check(Hand.RIGHT, HandTrackingSystem.instance.RightHandManager, ref rightMatched);
            }
        }

        /// <summary> Ends a gesture going on (the checker is removed). </summary>
        public void Stop()
        {
            // Sends press up only for hands still mid-gesture, so each press down the command saw
            // gets its matching press up.
            if (leftMatched)
            {
                leftMatched = false;
                command.ExecuteCommandPressUp(Hand.LEFT);
            }
            if (rightMatched)
            {
                rightMatched = false;
                command.ExecuteCommandPressUp(Hand.RIGHT);
            }
        }

        void Check(Hand hand, IHandTrackingHandManager handManager, ref bool wasMatched)
        {
            // A missing or undetected hand counts as not matching, so losing tracking releases the
            // gesture.
            bool isMatched = handManager != null && handManager.IsHandDetected
                && HandTrackingSystem.instance.Input.GetGesture(hand) == gestureType;

            // The first matching frame sends only press down, later matching frames send press,
            // and the first non-matching frame sends press up.
            if (isMatched && !wasMatched)
            {
                command.ExecuteCommandPressDown(hand);
            }
            else if (isMatched)
            {
                command.ExecuteCommandPress(hand);
            }
            else if (wasMatched)
            {
                command.ExecuteCommandPressUp(hand);
            }
            // Written back through ref into leftMatched or rightMatched, so each hand's state
            // stays separate.
            wasMatched = isMatched;
        }
    }
}
