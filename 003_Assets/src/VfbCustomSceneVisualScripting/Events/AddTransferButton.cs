using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // A button that moves the user to the destination object.
    public class AddTransferButton
    {
        public GameObject theGameobject;
        public BoxCollider btnCollider;
        public GameObject normalButton;
        public GameObject hoverButton;
        public GameObject pressedButton;
        /// <summary>
        /// Required: without it no button is made. Its world pose is read once, when the event is
        /// handled.
        /// </summary>
        public GameObject destinationObject;
        public float delayTime;
    }
}
