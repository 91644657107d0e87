using UnityEngine;

namespace VRMeeting.Events.TeleportEvents
{
    /// <summary>
    /// The hand that starts aiming for a teleport point; StopSearchingTeleportingPointEvent carries
    /// a hand the same way.
    /// </summary>
    public class StartSearchingTeleportingPointEvent
    {
        public CommonComponent.Hand hand;
        public StartSearchingTeleportingPointEvent(CommonComponent.Hand hand)
        {
            this.hand = hand;
        }
    }

    public class StopSearchingTeleportingPointEvent
    {
        public CommonComponent.Hand hand;
        public StopSearchingTeleportingPointEvent(CommonComponent.Hand hand)
        {
            this.hand = hand;
        }
    }

    /// <summary>
    /// Player begins teleporting to a certain teleporting spot
    /// </summary>
    public class StartTeleportingEvent
    {
        public readonly Vector3 targetPosition;
        /// <summary>
        /// Vector3.zero when the position-only constructor builds the event; that constructor also
        /// never sets isForcedTeleport.
        /// </summary>
        public readonly Vector3 targetDirection;
        public readonly bool isForcedTeleport;
        public readonly bool isRotation;

        public readonly float rotationAngle;
        /// <summary>
        /// Every optional argument defaults to false or 0, so a call with only position and
        /// direction gives a non-forced event with isRotation false.
        /// </summary>
        public StartTeleportingEvent(Vector3 targetPosition, Vector3 targetDirection, bool isForcedTeleport = false, bool isRotation = false, float rotationAngle = 0.0f)
        {
            this.targetPosition = targetPosition;
            this.targetDirection = targetDirection;
            this.isForcedTeleport = isForcedTeleport;
            this.isRotation = isRotation;
            this.rotationAngle = rotationAngle;
        }

        // Older form: teleport to a position keeping the direction, or turn in place by rotateAngle.
        public StartTeleportingEvent(Vector3 targetPosition, bool isWantToRotate = false, float rotateAngle = 0.0f)
            : this(targetPosition, Vector3.zero, false, isWantToRotate, rotateAngle)
        {
        }
    }

    /// <summary>
    /// Call After all teleporting-related work is done
    /// </summary>
    public class StopTeleportingEvent
    {
        public readonly bool isRotation;

        public StopTeleportingEvent(bool bRotation)
        {
            isRotation = bRotation;
        }
    }

    /// <summary>
    /// Call When disabling teleport (e.g. Joining a room with teleporting disabled)
    /// </summary>
    public class DisableTeleportingEvent {}

    /// <summary>
    /// Call After disabling teleport is done
    /// </summary>
    public class EnableTeleportingEvent {}

    /// <summary>
    /// Carries only a turn angle and no target position.
    /// </summary>
    public class StartLockToSeatTeleportingEvent
    {
        public readonly float rotationAngle;

        public StartLockToSeatTeleportingEvent(float rotationAngle)
        {
            this.rotationAngle = rotationAngle;
        }
    }

    /// <summary>
    /// StartRotateModeEvent and StopRotateModeEvent each carry the hand they concern.
    /// </summary>
    public class StartRotateModeEvent
    {
        public CommonComponent.Hand hand;

        public StartRotateModeEvent(CommonComponent.Hand hand)
        {
            this.hand = hand;
        }
    }

    public class StopRotateModeEvent
    {
        public CommonComponent.Hand hand;

        public StopRotateModeEvent(CommonComponent.Hand hand)
        {
            this.hand = hand;
        }
    }
}
