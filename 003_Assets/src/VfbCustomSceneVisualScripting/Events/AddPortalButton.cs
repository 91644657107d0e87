using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // A button that opens a portal to the linked room.
    public class AddPortalButton
    {
        public GameObject theGameobject;
        public GameObject normalButton;
        public GameObject hoverButton;
        public GameObject pressedButton;
        /// <summary>
        /// The opened* states go to the pressed-side helper. The other three go to the normal-side
        /// helper.
        /// </summary>
        public GameObject openedNormalButton;
        public GameObject openedHoverButton;
        public GameObject openedPressedButton;
        /// <summary>
        /// Gives the portal's position and rotation and is then hidden. When null, theGameobject's
        /// pose is used.
        /// </summary>
        public GameObject portalObject;
        public string portalLinkTag;
        public float delayTime;
    }
}
