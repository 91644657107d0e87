using System;

namespace VfbCustomSceneVisualScripting.Models
{
    // ShowObject at startTime seconds of the timeline.
    [Serializable]
    public class TimeLineShowObject : ShowObject
    {
        /// <summary>
        /// Seconds from the timeline start; the other fields come from ShowObject.
        /// </summary>
        public float startTime;
    }
}
