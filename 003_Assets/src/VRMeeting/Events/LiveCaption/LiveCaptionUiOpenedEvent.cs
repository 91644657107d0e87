/*
 * Carries the opened live caption UI GameObject, which is stored from the constructor's theUi
 * argument.
 */
using UnityEngine;

namespace VRMeeting.Events.LiveCaption
{
    public class LiveCaptionUiOpenedEvent
    {
        public readonly GameObject liveCaptionUiObject;

        public LiveCaptionUiOpenedEvent(GameObject theUi)
        {
            liveCaptionUiObject = theUi;
        }
    }
}
