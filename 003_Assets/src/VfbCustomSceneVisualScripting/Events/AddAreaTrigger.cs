using System.Collections.Generic;
using UnityEngine;
using VfbCustomSceneVisualScripting.Models;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object is an area that runs reactions and timelines when the user goes in.
    public class AddAreaTrigger
    {
        /// <summary>
        /// This object is the one that gets the AreaTriggerController. An existing controller on it
        /// is reused.
        /// </summary>
        public GameObject theGameobject;
        /// <summary>
        /// Copied to the controller's id.
        /// </summary>
        public string uniqueID;
        public bool keepActiveWhenGoOutside;
        /// <summary>
        /// Passed to SetRadius unchanged. Nothing here clamps or checks it.
        /// </summary>
        public float triggerRadius;
        public List<InteractReaction> listReaction = new List<InteractReaction>();
        public List<TimeLineEventInfo> listTimeLineEvent = new List<TimeLineEventInfo>();
    }
}
