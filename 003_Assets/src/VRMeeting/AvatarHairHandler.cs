using System.Collections;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Keeps the hair physics from stretching when the avatar teleports: the hair bones pause for the jump
    /// </summary>
    public class AvatarHairHandler : MonoBehaviour
    {
        // frames the hair physics waits after a teleport
        private const int PauseFrameCount = 2;

        private DynamicBone dynamicBone;
        private Coroutine teleportingCoroutine;

        public void Initialize(DynamicBone dynamicBone)
        {
            this.dynamicBone = dynamicBone;
        }

        public void StartTeleporting()
        {
            if (dynamicBone == null)
            {
                return;
            }
            // Stops the earlier pause so it cannot re-enable the bones partway through the new
            // one.
            if (teleportingCoroutine != null)
            {
                StopCoroutine(teleportingCoroutine);
            }
            teleportingCoroutine = StartCoroutine(TeleportingCoroutine());
        }

        private IEnumerator TeleportingCoroutine()
        {
            dynamicBone.enabled = false;
            for (int i = 0; i < PauseFrameCount; i++)
            {
                yield return null;
            }
            // The bone component may be destroyed during the pause; Unity's null check covers
            // that.
            if (dynamicBone != null)
            {
                dynamicBone.enabled = true;
            }
            teleportingCoroutine = null;
        }
    }
}
