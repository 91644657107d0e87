using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // PlayAudio at startTime seconds of the timeline.
    [Serializable]
    public class TimeLinePlayAudio : PlayAudio
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from PlayAudio.
        /// </summary>
        public float startTime;
    }
}
