using UnityEngine;

namespace VRMeeting
{
    // Root of a big screen's menus: the content menus are put under it, the screen control menu under ScreenControlMenuRoot.
    public class BigScreenMenuRoot : MonoBehaviour
    {
        [SerializeField]
        private Transform screenControlMenuRoot = null;
        [SerializeField]
        private MeshFilter screenMesh = null;

        public Transform ScreenControlMenuRoot
        {
            // Falls back to this object's own transform when no root is assigned, so callers never
            // get null.
            get { return screenControlMenuRoot != null ? screenControlMenuRoot : transform; }
        }

        public MeshFilter ScreenMesh
        {
            get { return screenMesh; }
        }

        /// <summary> The hotspot device that shows shared files on this screen (set when it is enabled). </summary>
        public Menu.HotSpotDevice HotSpotDevice { get; set; }
    }
}
