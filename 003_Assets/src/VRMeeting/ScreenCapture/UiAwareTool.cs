/*
 * Casts a pointing ray from one hand and reports whether it hits a UI layer. The ray comes from
 * the hand's ray object if that hand is tracked; otherwise it comes from a 6DoF controller. If
 * neither is available, it uses a fixed offset and direction relative to this object's transform.
 * Each call also sets a static flag telling whether the hit object is the screen-capture option
 * menu collider, and caches the ray for gizmo drawing.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;

namespace VRMeeting.ScreenCapture
{
    public class UiAwareTool : MonoBehaviour
    {
        /// <summary>
        /// Raycasts only hit colliders on these two layers.
        /// </summary>
        string[] uiLayerNames = new[] { "SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture" };

        [SerializeField] bool pointAtUi;
        Vector3 pointingOriginLocalPositionController = new Vector3(0.003f, -0.16f, -0.135f);
        Vector3 pointingOriginLocalPosition;
        Vector3 pointingDirectionController = new Vector3(-0.035f, 1.84f, 1f);
        Vector3 pointingDirection;

        /// <summary>
        /// Static, so all instances share it, and it reflects whichever instance called
        /// IsPointingAtUi last.
        /// </summary>
        public static bool PointingAtScreenCaptureOptionMenu;

        Vector3 finalWorldPosition;
        Vector3 finalWorldDirection;

        protected bool IsPointingAtUi(Hand currentHand)
        {
            var ray = new Ray(Vector3.zero, Vector3.zero);
            var isHandDetected = currentHand == Hand.Left
                ? HandTrackingSystem.instance.LeftHandManager.IsHandDetected
                : HandTrackingSystem.instance.RightHandManager.IsHandDetected;

            if (isHandDetected)
            {
                finalWorldDirection = currentHand == Hand.Left
                    ? HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward
                    : HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                finalWorldPosition = currentHand == Hand.Left
                    ? HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position
                    : HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                ray = new Ray(finalWorldPosition, finalWorldDirection);
            }
            else
            {
                var trackingType = currentHand == Hand.Left
                    ? VRSystem.instance.LeftControllerManager.TrackingType()
                    : VRSystem.instance.RightControllerManager.TrackingType();
                // Controllers that do not report 6DoF tracking fall through to the fixed-offset
                // ray below.
                var isControllerConnect = trackingType == ControllerTrackingType.Tracking6Dof;

                if (isControllerConnect)
                {
                    finalWorldDirection = currentHand == Hand.Left
                        ? VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward
                        : VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
                    finalWorldPosition = currentHand == Hand.Left
                        ? VRSystem.instance.LeftControllerManager.ControllerObj.transform.position
                        : VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                    ray = new Ray(finalWorldPosition, finalWorldDirection);
                }
                else
                {
                    // Copies the fixed controller-relative offsets, then maps them from this
                    // object's local space into world space.
                    pointingOriginLocalPosition = pointingOriginLocalPositionController;
                    pointingDirection = pointingDirectionController;
                    finalWorldDirection = transform.TransformDirection(pointingDirection);
                    finalWorldPosition = transform.TransformPoint(pointingOriginLocalPosition);
                    ray = new Ray(finalWorldPosition, finalWorldDirection);
                }
            }

            // Hits count up to 1000 units away. On a miss, hit stays default and its transform is
            // null, so the menu check below fails.
            pointAtUi = Physics.Raycast(ray, out var hit, 1000f, LayerMask.GetMask(uiLayerNames));

            // Cleared on every call, so the flag never stays true after a call that missed the
            // menu.
            PointingAtScreenCaptureOptionMenu = false;
            if (hit.transform != null && hit.transform.gameObject.name == "ScreenCaptureOptionMenuCollider")
            {
                PointingAtScreenCaptureOptionMenu = true;
            }

            return pointAtUi;
        }

        protected void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // Draws the right controller's own ray when it is 6DoF-tracked. Otherwise it draws the
            // last ray cached by IsPointingAtUi, whichever hand that ray came from.
            if (VRSystem.instance.RightControllerManager.TrackingType() ==
                ControllerTrackingType.Tracking6Dof)
            {
                Gizmos.DrawLine(VRSystem.instance.RightControllerManager.ControllerObj.transform.position,
                    VRSystem.instance.RightControllerManager.ControllerObj.transform.position +
                    VRSystem.instance.RightControllerManager.ControllerObj.transform.forward);
            }
            else
            {
                Gizmos.DrawLine(finalWorldPosition, finalWorldPosition + finalWorldDirection);
            }
        }
    }
}
