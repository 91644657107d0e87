using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // A timeline a trigger starts or stops.
    [Serializable]
    public class TimeLineEventInfo
    {
        public GameObject timeLineObject;
        /// <summary>
        /// True starts the timeline and false stops it; new entries default to starting.
        /// </summary>
        public bool startEvent = true;
    }
}
