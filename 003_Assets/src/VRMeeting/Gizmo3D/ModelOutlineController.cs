using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Sits on a loaded model and keeps its outline look; in transparent mode the model is drawn see-through.
    /// </summary>
    public class ModelOutlineController : MonoBehaviour
    {
        /// <summary>
        /// Serialized so the starting mode can be set in the inspector; it starts opaque.
        /// </summary>
        [SerializeField] private bool isTransparentMode = false;

        public bool IsTransparentMode
        {
            get { return isTransparentMode; }
        }

        public void SetTransparentMode(bool inIsTransparent)
        {
            isTransparentMode = inIsTransparent;
        }
    }
}
