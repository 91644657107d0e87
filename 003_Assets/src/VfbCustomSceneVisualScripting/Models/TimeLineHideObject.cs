using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // HideObject at startTime seconds of the timeline.
    [Serializable]
    public class TimeLineHideObject : HideObject
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from HideObject.
        /// </summary>
        public float startTime;
    }
}
