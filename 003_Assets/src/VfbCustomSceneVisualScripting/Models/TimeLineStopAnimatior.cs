using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // StopAnimatior at startTime seconds of the timeline.
    [Serializable]
    public class TimeLineStopAnimatior : StopAnimatior
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from StopAnimatior.
        /// </summary>
        public float startTime;
    }
}
