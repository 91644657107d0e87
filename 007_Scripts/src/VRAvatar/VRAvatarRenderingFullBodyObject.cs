/*
 * Shows every avatar mesh for the camera this is attached to, and restores the avatar's culling
 * once that camera has drawn. Unity calls OnPreCull and OnPostRender on camera objects in the
 * built-in pipeline, so other cameras keep the culled view.
 */
using UnityEngine;
using UnityEngine.Rendering;
using VRAvatar;

namespace VRAvatar
{
    public class VRAvatarRenderingFullBodyObject : MonoBehaviour
    {
        [SerializeField]
        protected VRAvatarController avatarController;

        public virtual VRAvatarController AvatarController
        {
            get { return avatarController; }
            set { avatarController = value; }
        }

        private void OnPreCull()
        {
            if (AvatarController != null)
            {
                // Must be matched by RestoreCulling in OnPostRender, or the avatar stays fully
                // visible for every camera.
                AvatarController.RenderAllMesh();
            }
        }
        private void OnPostRender()
        {
            if (AvatarController != null)
            {
                AvatarController.RestoreCulling();
            }
        }
    }
}
