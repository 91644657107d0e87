/*
 * Tracks which hand's ray hovers over the portal ring, lighting the ring glow and, each frame,
 * placing a grab icon on the ring where that ray crosses the ring plane, pushed out to the scaled
 * ring radius and turned to face the center. Only the first hand to enter counts until it exits.
 * While the close helper reports a pressed hand, the icon is hidden and nothing is repositioned.
 * It also provides the ray-plane intersection that the close helper uses, and it removes itself
 * under the same creator sign-in check.
 */
using UnityEngine;

using CommonComponent;
using CommonComponent.HandTracking;

namespace VRMeeting.Altatro.UI
{
    public class AltatroPortalRingHoverBehaviorHelper : MonoBehaviour
    {
        /// <summary>
        /// Its pressed flags suppress the grab icon while a drag is active.
        /// </summary>
        [SerializeField] private AltatroPortalCloseBehaviorHelper closeBehaviorHelper;
        [SerializeField] private GameObject ringGo;
        /// <summary>
        /// Multiplied by ringGo's x scale to place the icon, so ringGo must be set.
        /// </summary>
        [SerializeField] private float ringRadius;
        [SerializeField] private Transform centerPivot;
        [SerializeField] private GameObject grabIconGoRoot;
        /// <summary>
        /// Must be non-null; each entry is reoriented on every hovered frame.
        /// </summary>
        [SerializeField] private Transform[] grabHandIconGos;
        [SerializeField] private Renderer ringGlowRenderer;
        [SerializeField] private Collider portalRingCollider;

        #region runtime use
        /// <summary>
        /// At most one of these flags is true: whichever hand enters first owns the hover.
        /// </summary>
        private bool isRightHandHovered = false;
        private bool isLeftHandHovered = false;

        private Vector3 hoveredHandPosition;

        private Vector3 hoveredHandDir;
        #endregion

        private void Awake()
        {
            bool isSignIn = false;
            // Check if VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator is current sign in account
            if (null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                isSignIn = SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            }

            // Same creator sign-in check as the close helper; failing it removes only this
            // component.
            if (!isSignIn)
            {
                Destroy(this);
            }
        }

        public void OnPortalRingHoverEnter(Hand inHand, InputInfo inInfo)
        {
            if (Hand.RIGHT == inHand)
            {
                // A second hand entering while the other owns the hover is ignored and its flag
                // cleared.
                if(isLeftHandHovered)
                {
                    isRightHandHovered = false;
                    return;
                }

                isRightHandHovered = true;

                SetRingGlow(1f);
            }

            if (Hand.LEFT == inHand)
            {
                if(isRightHandHovered)
                {
                    isLeftHandHovered = false;
                    return;
                }

                isLeftHandHovered = true;

                SetRingGlow(1f);
            }
        }

        public void OnPortalRingHoverStay(Hand inHand, InputInfo inInfo)
        {
        }

        public void OnPortalRingHoverExit(Hand inHand, InputInfo inInfo)
        {
            if (Hand.RIGHT == inHand)
            {
                // Only the owning hand's exit hides the icon and glow, and the ignored hand's exit
                // just clears its flag. The ignored hand is not promoted when the owner leaves; it
                // has to enter again.
                if (isRightHandHovered)
                {
                    ShowGrabIcon(false);

                    SetRingGlow(0f);
                }

                isRightHandHovered = false;
            }

            if (Hand.LEFT == inHand)
            {
                if(isLeftHandHovered)
                {
                    ShowGrabIcon(false);

                    SetRingGlow(0f);
                }

                isLeftHandHovered = false;
            }
        }

        private void Update()
        {
            if (null != closeBehaviorHelper)
            {
                // Hidden during a drag, and the return skips repositioning.
                if (closeBehaviorHelper.IsRightHandPressed || closeBehaviorHelper.IsLeftHandPressed)
                {
                    ShowGrabIcon(false);
                    return;
                }
            }

            if (!isRightHandHovered && !isLeftHandHovered)
            {
                return;
            }

            if(isRightHandHovered)
            {
                if(HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    hoveredHandPosition = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    hoveredHandDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    hoveredHandPosition = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    hoveredHandDir = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (isLeftHandHovered)
            {
                if (HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    hoveredHandPosition = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    hoveredHandDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    hoveredHandPosition = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    hoveredHandDir = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            if(isRightHandHovered || isLeftHandHovered)
            {
                Vector3 pointOnPlane = Vector3.zero;
                if (IsRayIntersectWithPlane(hoveredHandPosition, hoveredHandDir, centerPivot.transform.position, -centerPivot.forward, out pointOnPlane))
                {
                    ShowGrabIcon(true);

                    // Projects the hit onto the ring: radius 0.5 and x scale 2 put the icon 1 unit
                    // from the center in the hit's direction; a hit exactly at the center
                    // normalizes to zero and leaves the icon at the center.
                    Vector3 pointOnRing = centerPivot.position + (pointOnPlane - centerPivot.position).normalized * ringRadius * ringGo.transform.localScale.x;
                    MoveGrabIconTo(pointOnRing);
                    RotateGrabIconTowardToCenter();
                    RotateGrabHandIconUpward();
                }
            }
        }

        public bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);

            Ray ray = new Ray(inRayOrigin, inRayDir);

            float entry = 0f;

            // Plane.Raycast returns false for rays parallel to the plane or reaching it behind
            // their origin; the out point is then zero.
            if (plane.Raycast(ray, out entry))
            {
                outIntersectPoint = ray.GetPoint(entry);
                return true;
            }

            outIntersectPoint = Vector3.zero;
            return false;
        }

        private void ShowGrabIcon(bool inShow)
        {
            if (null != grabIconGoRoot && inShow != grabIconGoRoot.activeSelf)
            {
                grabIconGoRoot.SetActive(inShow);
            }
        }

        private void MoveGrabIconTo(Vector3 inPos)
        {
            if (null != grabIconGoRoot)
            {
                grabIconGoRoot.transform.position = inPos;
            }
        }

        private void RotateGrabIconTowardToCenter()
        {
            if (null != grabIconGoRoot)
            {
                grabIconGoRoot.transform.LookAt(centerPivot);
            }
        }

        private void RotateGrabHandIconUpward()
        {
            for (int i = 0; i < grabHandIconGos.Length; ++i)
            {
                if (null != grabHandIconGos[i] && null != grabHandIconGos[i].transform.parent)
                {
                    Transform grandParentTsf = grabHandIconGos[i].transform.parent;
                    grabHandIconGos[i].transform.SetParent(null);

                    // Sets the world rotation to this object's yaw with no pitch or roll, undoing
                    // the tilt from LookAt; SetParent's default keeps that world pose when the
                    // icon is reattached.
                    grabHandIconGos[i].rotation = Quaternion.Euler(0f, this.transform.rotation.eulerAngles.y, 0f);

                    grabHandIconGos[i].transform.SetParent(grandParentTsf);
                }
            }
        }

        private void SetRingGlow(float inValue)
        {
            if(null != ringGlowRenderer)
            {
                // Renderer.material gives this renderer its own material instance, so the glow
                // does not change other renderers that share the asset.
                ringGlowRenderer.material.SetFloat("_AdditionalGlow", inValue);
            }
        }

        public void SetPortalRingColliderActive(bool inActive)
        {
            if(null != portalRingCollider)
            {
                // Toggles the collider's game object, not only the component.
                portalRingCollider.gameObject.SetActive(inActive);
            }
        }
    }
}
