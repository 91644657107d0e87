/*
 * Names the hand for creating the live caption; omitting the argument selects Hand.RIGHT.
 */
using UnityEngine;

namespace VRMeeting.Events.LiveCaption
{
    public class CreateLiveCaptionEvent
    {
        public readonly CommonComponent.Hand targetHand;

        public CreateLiveCaptionEvent(CommonComponent.Hand targetHand = CommonComponent.Hand.RIGHT)
        {
            this.targetHand = targetHand;
        }
    }
}
