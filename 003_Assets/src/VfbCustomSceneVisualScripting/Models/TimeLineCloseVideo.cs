using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // StopVideo at startTime seconds of the timeline.
    [Serializable]
    public class TimeLineCloseVideo : StopVideo
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from StopVideo.
        /// </summary>
        public float startTime;
    }
}
