using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // CloseWeb at startTime seconds of the timeline.
    [Serializable]
    public class TimeLineCloseWeb : CloseWeb
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from CloseWeb.
        /// </summary>
        public float startTime;
    }
}
