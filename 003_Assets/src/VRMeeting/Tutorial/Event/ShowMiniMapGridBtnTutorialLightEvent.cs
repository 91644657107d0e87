/*
 * Immutable message carrying one flag, isEnable, copied from the constructor argument.
 */
using UnityEngine;


namespace VRMeeting.Tutorial.Event
{
    public class ShowMiniMapGridBtnTutorialLightEvent
    {
        public readonly bool isEnable;

        public ShowMiniMapGridBtnTutorialLightEvent(bool bEnable)
        {
            isEnable = bEnable;
        }
    }
}
