/*
 * Immutable message carrying one flag, isEnable, copied from the constructor argument.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class SetCalendarTutorialBtnLightEvent
    {
        public readonly bool isEnable;

        public SetCalendarTutorialBtnLightEvent(bool bEnable)
        {
            isEnable = bEnable;
        }
    }
}
