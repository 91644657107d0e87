using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // PlayAnimatior at startTime seconds of the timeline.
    [Serializable]
    public class TimeLinePlayAnimatior : PlayAnimatior
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from PlayAnimatior.
        /// </summary>
        public float startTime;
    }
}
