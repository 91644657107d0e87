using System.Collections.Generic;
using UnityEngine;
using VfbCustomSceneVisualScripting.Models;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object is a timeline of reactions.
    public class AddTimeLineEvent
    {
        public GameObject theGameobject;
        public string uniqueID;
        /// <summary>
        /// Each reaction's start time comes from its TimeLine type. The list is sorted after all
        /// reactions are added.
        /// </summary>
        public List<InteractReaction> listReaction = new List<InteractReaction>();
    }
}
