using UnityEngine;

namespace VRMeeting.Assistant
{
    /// <summary>
    /// Placed in a scene that has an assistant guide: which NPC character guides there, and where it stands.
    /// </summary>
    public class AssistantNpcSettings : MonoBehaviour
    {
        [SerializeField]
        private AssistantManager.NpcCharacterType npcCharacterType = AssistantManager.NpcCharacterType.DefaultFemale;

        [SerializeField]
        private Vector3 guidePosition = Vector3.zero;

        /// <summary>
        /// The rotation is kept as a Vector3, not a Quaternion. Left unset, the position and the
        /// rotation both stay at Vector3.zero.
        /// </summary>
        [SerializeField]
        private Vector3 guideRotation = Vector3.zero;

        public AssistantManager.NpcCharacterType NpcCharacterType { get { return npcCharacterType; } }
        public Vector3 GuidePosition { get { return guidePosition; } }
        public Vector3 GuideRotation { get { return guideRotation; } }
    }
}
