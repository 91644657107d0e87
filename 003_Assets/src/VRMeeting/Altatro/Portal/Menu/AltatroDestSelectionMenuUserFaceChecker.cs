using UnityEngine;
using CommonComponent;

namespace VRMeeting.Altatro.Portal.Menu
{
    // Tells whether the user's head is turned toward the portal.
    public class AltatroDestSelectionMenuUserFaceChecker : MonoBehaviour
    {
        [SerializeField]
        private Transform portalPivot;
        [SerializeField]
        private float maxFaceAngle = 45f;

        private bool isUserFaceToPortal;

        public bool IsUserFaceToPortal { get { return isUserFaceToPortal; } }

        private void Update()
        {
            // Falls back to this object's own transform when no pivot is set.
            Transform tempPortal = null != portalPivot ? portalPivot : transform;
            if (null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
            {
                isUserFaceToPortal = false;
                return;
            }

            Transform tempHead = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 tempToPortal = tempPortal.position - tempHead.position;
            // With the head at the pivot the direction is undefined, so it counts as facing.
            if (tempToPortal.sqrMagnitude < Mathf.Epsilon)
            {
                isUserFaceToPortal = true;
                return;
            }

            // The angle is unsigned, 0 to 180 degrees, so a limit of 45 gives a cone 90 degrees
            // wide.
            isUserFaceToPortal = Vector3.Angle(tempHead.forward, tempToPortal) <= maxFaceAngle;
        }
    }
}
