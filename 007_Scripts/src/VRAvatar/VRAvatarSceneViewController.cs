/*
 * Stores the avatar controller passed to Initialize; Deinitialize removes this component but not
 * its GameObject.
 */
using UnityEngine;

namespace VRAvatar
{
    public class VRAvatarSceneViewController : MonoBehaviour
    {
        private VRAvatarController avatarController;

        public void Initialize(VRAvatarController avatarController)
        {
            this.avatarController = avatarController;
        }

        public void Deinitialize()
        {
            Destroy(this);
        }
    }
}
