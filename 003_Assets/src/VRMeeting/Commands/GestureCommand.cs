using System.Collections.Generic;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;

namespace VRMeeting.Commands
{
    /// <summary>
    /// A command bound to a hand gesture. It keeps whether the gesture matched in this and the previous frame
    /// per hand (so press down/press/up follow the gesture), and can take the gesture only when the palm faces
    /// a given way.
    /// </summary>
    public class GestureCommand : Command
    {
        /// <summary> Where the palm faces. </summary>
        public enum HandOrientation
        {
            Up = 0,     // to the sky
            HandUp,     // fingers to the sky
            Outward,    // away from the user
            Side,       // to the side, away from the body
        }

        /// <summary>
        /// The largest angle in degrees between the measured and target directions; Degree180
        /// always matches.
        /// </summary>
        public enum LimitAngle
        {
            Degree35 = 35,
            Degree45 = 45,
            Degree60 = 60,
            Degree90 = 90,
            Degree180 = 180,
        }

        /// <summary> Allow: the palm must face that way. Exclude: the palm must not face that way. </summary>
        public enum Condition
        {
            Allow = 0,
            Exclude,
        }

        struct OrientCondition
        {
            public HandOrientation orientation;
            public LimitAngle angle;
            public Condition condition;
        }

        /// <summary>
        /// Every condition must hold; an empty list takes any orientation.
        /// </summary>
        readonly List<OrientCondition> orientConditions = new List<OrientCondition>();

        bool leftMatch;
        bool rightMatch;
        bool previousLeftMatch;
        bool previousRightMatch;

        public bool IsPreviousLeftHandGestureMatch => previousLeftMatch;
        public bool IsPreviousRightHandGestureMatch => previousRightMatch;

        /// <summary> The hand that made the gesture first (pressed down). </summary>
        public Hand PressedDownHandId { get; private set; } = Hand.BOTH;

        public void AddOrientCondition(HandOrientation orientation, LimitAngle angle, Condition condition)
        {
            orientConditions.Add(new OrientCondition { orientation = orientation, angle = angle, condition = condition });
        }

        public void removeAllCondition()
        {
            orientConditions.Clear();
        }

        /// <summary> Records whether the gesture matches this frame; the last value becomes the previous one. </summary>
        public void SetHandGestureMatch(Hand hand, bool isMatch)
        {
            // Any hand other than LEFT, BOTH included, is stored as the right hand.
            if (hand == Hand.LEFT)
            {
                // The old value moves to previous before the new one is stored.
                previousLeftMatch = leftMatch;
                leftMatch = isMatch;
            }
            else
            {
                previousRightMatch = rightMatch;
                rightMatch = isMatch;
            }
        }

        /// <summary> Clears the match of a hand after the gesture is released. </summary>
        public void ResetHandGestureMatch(Hand hand, bool isMatch)
        {
            if (hand == Hand.LEFT)
            {
                // Current and previous are set to the same value, so no press edge comes from the
                // stored state.
                previousLeftMatch = isMatch;
                leftMatch = isMatch;
            }
            else
            {
                previousRightMatch = isMatch;
                rightMatch = isMatch;
            }
            // Only the hand that pressed down first gives up ownership, and only when it is
            // released.
            if (!isMatch && PressedDownHandId == hand)
            {
                PressedDownHandId = Hand.BOTH;
            }
        }

        /// <summary> Whether the palm of the hand faces the ways this command asks for. </summary>
        public bool CheckGestureOrientation(Hand hand)
        {
            if (orientConditions.Count == 0)
            {
                return true;
            }

            IHandTrackingHandManager handManager = hand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
            // A hand that is not detected fails any non-empty condition list, even one with only
            // Exclude conditions.
            if (handManager == null || handManager.HandObj == null || !handManager.IsHandDetected)
            {
                return false;
            }

            Transform handTransform = handManager.HandObj.transform;
            // The palm normal is the hand object's down axis, and the fingers its forward axis.
            Vector3 palmNormal = -handTransform.up;
            Vector3 fingers = handTransform.forward;

            foreach (OrientCondition orientCondition in orientConditions)
            {
                Vector3 target = TargetDirection(orientCondition.orientation, hand);
                // HandUp checks where the fingers point; the other orientations check the palm.
                Vector3 measured = orientCondition.orientation == HandOrientation.HandUp ? fingers : palmNormal;
                // E.g. with Degree45, a palm 30° from the target faces it and one 50° away does
                // not.
                bool faces = Vector3.Angle(measured, target) <= (float)orientCondition.angle;
                if (orientCondition.condition == Condition.Allow && !faces)
                {
                    return false;
                }
                if (orientCondition.condition == Condition.Exclude && faces)
                {
                    return false;
                }
            }
            return true;
        }

        static Vector3 TargetDirection(HandOrientation orientation, Hand hand)
        {
            GameObject head = VRSystem.instance.HmdManager != null ? VRSystem.instance.HmdManager.CameraHeadObj : null;
            // Without a head camera, world forward and right are used.
            Vector3 forward = head != null ? head.transform.forward : Vector3.forward;
            Vector3 right = head != null ? head.transform.right : Vector3.right;
            switch (orientation)
            {
                case HandOrientation.Outward: return forward;
                // Side is mirrored: the left hand is checked against the head's left, the right
                // hand against its right.
                case HandOrientation.Side: return hand == Hand.LEFT ? -right : right;
                case HandOrientation.Up:
                case HandOrientation.HandUp:
                // World up, not head up, so tilting the head does not change Up or HandUp.
                default: return Vector3.up;
            }
        }

        public override void ExecutePressDown(Hand handId)
        {
            // The first hand keeps ownership; a second hand's press down does not take it over.
            if (PressedDownHandId == Hand.BOTH)
            {
                PressedDownHandId = handId;
            }
        }
    }
}
