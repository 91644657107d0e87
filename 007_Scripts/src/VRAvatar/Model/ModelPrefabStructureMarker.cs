using UnityEngine;

namespace VRAvatar.Model
{
    /// <summary>
    /// Marks the parts of an avatar part prefab: where its renderers are
    /// </summary>
    public class ModelPrefabStructureMarker : MonoBehaviour
    {
        /// <summary>
        /// Public, so Unity serializes it and it is set on the prefab. It is null when not set.
        /// </summary>
        public Transform rendererRoot;
    }
}
