using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// One avatar spawn location of a scene: where and facing which way an avatar appears, the radius kept free
    /// around it, and whether it is the room owner's place (in a personal office).
    /// </summary>
    public class VRMeetingAvatarSpawnInfo : MonoBehaviour
    {
        public Vector3 avatarSpawnPosition = Vector3.zero;
        public Quaternion avatarSpawnRotation = Quaternion.identity;
        public float avatarSpawnRadius = 0f;
        /// <summary>
        /// Defaults to false; set it on the point where the owner should appear in a personal
        /// office.
        /// </summary>
        public bool isOwnerSpawnPoint = false;
    }
}
