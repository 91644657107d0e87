using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // CreateWeb at startTime seconds of the timeline.
    [Serializable]
    public class TimeLineCreateWeb : CreateWeb
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from CreateWeb.
        /// </summary>
        public float startTime;
    }
}
