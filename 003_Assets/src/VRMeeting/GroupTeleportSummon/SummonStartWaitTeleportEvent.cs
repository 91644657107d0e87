/*
 * Raised by GroupTeleportSummonDevice when the local user accepts a summon, just before the
 * auto-teleport wait starts. It carries the sender's id, the target position, the Euler rotation
 * and the separate-group flag.
 */
using UnityEngine;

namespace VRMeeting.GroupTeleportSummon
{
    public class SummonStartWaitTeleportEvent
    {
        public readonly string RequesterUserId;

        public readonly Vector3 TargetPosition;

        public readonly Vector3 TargetRotation;

        public readonly bool IsSeparateGroup;

        public SummonStartWaitTeleportEvent(string requesterUserId, Vector3 targetPosition, Vector3 targetRotation, bool isSeparateGroup)
        {
            RequesterUserId = requesterUserId;
            TargetPosition = targetPosition;
            TargetRotation = targetRotation;
            IsSeparateGroup = isSeparateGroup;
        }
    }
}
