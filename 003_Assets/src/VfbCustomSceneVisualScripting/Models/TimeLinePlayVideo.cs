using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // PlayVideo at startTime seconds of the timeline.
    [Serializable]
    public class TimeLinePlayVideo : PlayVideo
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from PlayVideo.
        /// </summary>
        public float startTime;
    }
}
