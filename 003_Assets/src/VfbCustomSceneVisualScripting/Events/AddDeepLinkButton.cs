using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // A button that opens an app (package name) or a url.
    public class AddDeepLinkButton
    {
        public GameObject theGameobject;
        /// <summary>
        /// When null, the BoxCollider on theGameobject is used, if there is one.
        /// </summary>
        public BoxCollider btnCollider;
        public GameObject normalButton;
        public GameObject hoverButton;
        public GameObject pressedButton;
        /// <summary>
        /// If both are set, packageName wins and url is ignored.
        /// </summary>
        public string packageName;
        public string url;
        public float delayTime;
    }
}
