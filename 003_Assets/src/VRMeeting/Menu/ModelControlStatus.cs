using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// What a model's ModelControl looked like before the model was rebuilt (e.g. a polygon streaming model that expired),
    /// so that it can be given back afterwards.
    /// </summary>
    public class ModelControlStatus
    {
        /// <summary>
        /// Defaults mean gizmo hidden, local space, no grid snapping, zero position, identity
        /// rotation and unit scale.
        /// </summary>
        public bool isHideGizmo = true;
        public bool isUseWorldSpace = false;
        public bool isSpanToGrid = false;
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 scale = Vector3.one;
    }
}
