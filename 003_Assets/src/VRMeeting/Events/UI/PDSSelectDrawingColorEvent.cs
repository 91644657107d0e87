/*
 * Carries one readonly Color value, on a type marked Serializable.
 */
using UnityEngine;

namespace VRMeeting.Events.UI {
    [System.Serializable]
    public class PDSSelectDrawingColorEvent
    {
        public readonly Color color;

        public PDSSelectDrawingColorEvent(Color color)
        {
            this.color = color;
        }
    }
}
