/*
 * Immutable message carrying two flags, isEnable and isRightHand, both set only by the constructor
 * and read-only afterwards.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class TutorialHandTrackingTeleportEvent
    {
        public readonly bool isEnable;
        public readonly bool isRightHand;

        public TutorialHandTrackingTeleportEvent(bool bEnable, bool bRightHand)
        {
            isEnable = bEnable;
            isRightHand = bRightHand;
        }
    }
}
