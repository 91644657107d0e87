using System.Collections.Generic;
using UnityEngine;

namespace Draw3D
{
    /// <summary>
    /// A drawing tool (pen or eraser) shown on the controller model. Its tip is where it draws or erases;
    /// the objects it is near (e.g. a whiteboard's cursor) are kept as its reference objects.
    /// </summary>
    public class Draw3DToolVRMeetingControllerModel : MonoBehaviour
    {
        /// <summary> The tool's tip. </summary>
        public Transform nibPoint;

        /// <summary> Whether the tool may be used now (a whiteboard turns it off outside its drawing area). </summary>
        public bool isToolEnable = true;

        /// <summary>
        /// A set, so adding the same object twice keeps one entry. AddRefObject never adds null.
        /// </summary>
        private readonly HashSet<GameObject> refObjects = new HashSet<GameObject>();

        /// <summary>
        /// False while this object or any parent is inactive, even when isToolEnable is set.
        /// </summary>
        public bool IsEnable => isToolEnable && gameObject.activeInHierarchy;

        /// <summary>
        /// Falls back to the tool's own transform when no tip is assigned. NibDirection does the
        /// same.
        /// </summary>
        public Vector3 NibPosition => nibPoint != null ? nibPoint.position : transform.position;

        public Vector3 NibDirection => nibPoint != null ? nibPoint.forward : transform.forward;

        public IEnumerable<GameObject> RefObjects => refObjects;

        public void AddRefObject(GameObject refObject)
        {
            if (refObject != null)
            {
                refObjects.Add(refObject);
            }
        }

        public void RemoveRefObject(GameObject refObject)
        {
            refObjects.Remove(refObject);
        }

        public bool HasRefObject(GameObject refObject)
        {
            return refObjects.Contains(refObject);
        }
    }
}
