/*
 * Immutable message carrying one flag, isEnable, copied from the constructor argument.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class SetMiniMapTutorialBtnLightEvent
    {
        public readonly bool isEnable;

        public SetMiniMapTutorialBtnLightEvent(bool bEnable)
        {
            isEnable = bEnable;
        }
    }
}
