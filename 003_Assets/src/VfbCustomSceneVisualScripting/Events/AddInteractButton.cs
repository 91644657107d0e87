using System.Collections.Generic;
using UnityEngine;
using VfbCustomSceneVisualScripting.Models;

namespace VfbCustomSceneVisualScripting.Events
{
    // A button that runs reactions and timelines, for everyone in the room when multiplayer.
    public class AddInteractButton
    {
        public GameObject theGameobject;
        /// <summary>
        /// When null, theGameobject's own BoxCollider is used. The source collider gets disabled.
        /// </summary>
        public BoxCollider boxCollider;
        public GameObject normalButton;
        public GameObject hoverButton;
        public GameObject pressedButton;
        /// <summary>
        /// Becomes the ButtonTriggerController id.
        /// </summary>
        public string uniqueID;
        /// <summary>
        /// Also copied onto every reaction's isMultiPlayer flag.
        /// </summary>
        public bool enableMultiPlayer;
        public List<InteractReaction> listReaction = new List<InteractReaction>();
        public List<TimeLineEventInfo> listTimeLineEvent = new List<TimeLineEventInfo>();
    }
}
