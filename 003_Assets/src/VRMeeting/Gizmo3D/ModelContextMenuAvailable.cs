using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Put on the parts of a model (e.g. its gizmo handles) that may open the model's context menu; ModelObject is the model they belong to.
    /// </summary>
    public class ModelContextMenuAvailable : MonoBehaviour
    {
        /// <summary>
        /// Set by ModelControl.CreateGizmo to the model's root object; null until assigned.
        /// </summary>
        public GameObject ModelObject { get; set; }
    }
}
