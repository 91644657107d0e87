using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // StopAudio at startTime seconds of the timeline.
    [Serializable]
    public class TimeLineStopAudio : StopAudio
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from StopAudio.
        /// </summary>
        public float startTime;
    }
}
