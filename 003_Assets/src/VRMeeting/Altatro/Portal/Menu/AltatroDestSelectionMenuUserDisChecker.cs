using UnityEngine;
using CommonComponent;

namespace VRMeeting.Altatro.Portal.Menu
{
    // Keeps the distance between the user's head and the destination menu.
    public class AltatroDestSelectionMenuUserDisChecker : MonoBehaviour
    {
        [SerializeField]
        private Transform targetTransform;

        /// <summary>
        /// Starts at float.MaxValue and keeps its last value whenever the target or the head camera
        /// is missing.
        /// </summary>
        private float distanceWithHmd = float.MaxValue;

        public float DistanceWithHmd { get { return distanceWithHmd; } }

        /// <summary>
        /// Measures at once so the new target's distance is ready before the next Update.
        /// </summary>
        public void SetTargetTransform(Transform inTarget)
        {
            targetTransform = inTarget;
            UpdateDistance();
        }

        private void Update()
        {
            UpdateDistance();
        }

        private void UpdateDistance()
        {
            if (null == targetTransform || null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
            {
                return;
            }

            distanceWithHmd = Vector3.Distance(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, targetTransform.position);
        }
    }
}
