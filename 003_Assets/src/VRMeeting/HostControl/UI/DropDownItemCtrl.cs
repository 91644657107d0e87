/*
 * Turns one item of a ray-driven drop-down list into both a drag handle and a click target, for VR
 * controllers and tracked hands alike. OnPressDown casts the pressing hand's ray onto the plane of
 * the item's parent, stores the hit point and the parent's local position, and sets a per-hand
 * pressed flag. While a flag is set, Update casts the ray again each frame and moves the parent
 * vertically by the change in hit height, until the trigger or pinch is released. OnPressUp then
 * fires the registered callback with the item's data only if the drag stayed within a small
 * threshold. Every item under the same parent moves that shared parent.
 */
using BRARIBEX.UnityPlugin.ColliderEvent;
using TMPro;
using UnityEngine;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Control drop down item both controller and hand tracking
    /// </summary>
    public class DropDownItemCtrl : MonoBehaviour {
        /// <summary>
        /// Prefix for this class's log messages.
        /// </summary>
        private static readonly string TAG = "DropDownItemCtrl";

        [SerializeField]
        private TextMeshProUGUI itemText;
        /// <summary>
        /// Area an item must overlap to be hittable; items scrolled out of it get their own
        /// collider switched off in Update.
        /// </summary>
        [SerializeField]
        private Collider validArea;
        [SerializeField]
        private Collider selfCollider;

        // Indicate if those hands are pressed down
        private bool isRightHandPressedDown = false;
        /// <summary>
        /// At most one of the two flags is set at a time, because OnPressDown ignores a hand while
        /// the other is already dragging.
        /// </summary>
        private bool isLeftHandPressedDown = false;

        /// <summary>
        /// Chosen at press-down from the input source the press came through. It is read every
        /// frame afterwards to pick both the ray source and the release input.
        /// </summary>
        private bool isUseHandTracking = false;


        /// <summary>
        /// World-space point where the pressing ray first hit the content plane; scroll distance is
        /// measured from its y.
        /// </summary>
        private Vector3 startToScrollPoint;
        /// <summary>
        /// Parent's local position at press-down. Each dragging frame rebuilds the position from it
        /// rather than adding deltas, so errors don't accumulate.
        /// </summary>
        private Vector3 contentPlaneInitPos;
        
        /// <summary>
        /// Last world-space vertical drag distance, reset to zero on each new press; OnPressUp uses
        /// it to tell a click from a scroll.
        /// </summary>
        private float pressAndScrollDiffValue;

        /// <summary>
        /// The parent transform, which is the scrolled list content. It is set in Awake, so the
        /// item must already be parented when it wakes.
        /// </summary>
        private Transform contentPlane;

        private object data;
        /// <summary>
        /// Receives the data object when the item is clicked.
        /// </summary>
        private CallbackDefs.ObjDelegate callback;

        void Awake() {
            contentPlane = transform.parent;
        }

        void Update() {
            // Disable the item collider while it is outside the valid area
            if(validArea != null && selfCollider != null) {
                // Bounds are world-space axis-aligned boxes, so this is a coarse overlap test; the
                // enabled checks avoid rewriting the collider state every frame.
                if (selfCollider.bounds.Intersects(validArea.bounds)) {
                    if (!selfCollider.enabled)
                    {
                        selfCollider.enabled = true;
                    }
                } else {
                    if(selfCollider.enabled)
                    {
                        selfCollider.enabled = false;
                    }
                }
            }
            

            if(isRightHandPressedDown) {                
                // The drag is read before the release check, so the frame of release still applies
                // the final offset.
                pressAndScrollDiffValue = CalcControllerScrollDiffValue(CommonComponent.Hand.RIGHT, isUseHandTracking);
                // If hand tracking, use system input, else use vr controller input
                if (isUseHandTracking)
                {
                    if (CommonComponent.HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(CommonComponent.Hand.RIGHT))
                    {
                        isRightHandPressedDown = false;
                    }
                }
                else
                {
                    if (CommonComponent.VRSystem.instance.Input.GetPressUp(CommonComponent.ButtonId.TRIGGER, CommonComponent.Hand.RIGHT))
                    {
                        isRightHandPressedDown = false;
                    }
                }
                
                // Example: a press hit at y 1.20 and a current hit at 1.23 give 0.03, which raises
                // the content's local y by 30. Only y changes; x and z stay at the press-time
                // values.
                contentPlane.transform.localPosition = new Vector3(contentPlaneInitPos.x, contentPlaneInitPos.y + pressAndScrollDiffValue * 1000, contentPlaneInitPos.z);
            } else if(isLeftHandPressedDown) {
                pressAndScrollDiffValue = CalcControllerScrollDiffValue(CommonComponent.Hand.LEFT, isUseHandTracking);
                // If hand tracking, use system input, else use vr controller input
                if (isUseHandTracking)
                {
                    if (CommonComponent.HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(CommonComponent.Hand.LEFT))
                    {
                        isLeftHandPressedDown = false;
                    }
                }
                else
                {
                    if (CommonComponent.VRSystem.instance.Input.GetPressUp(CommonComponent.ButtonId.TRIGGER, CommonComponent.Hand.LEFT))
                    {
                        isLeftHandPressedDown = false;
                    }
                }
                // Same mapping as for the right hand.
                contentPlane.transform.localPosition = new Vector3(contentPlaneInitPos.x, contentPlaneInitPos.y + pressAndScrollDiffValue * 1000, contentPlaneInitPos.z);
            }
        }

        public void SetText(string inText) {
            itemText.text = inText;
        }

        /// <summary>
        /// Opaque payload handed back unchanged to the click callback.
        /// </summary>
        public void SetData(object inData) {
            this.data = inData;
        }
        public object GetData() {
            return data;
        }

        /// <summary>
        /// Replaces any earlier callback; only one listener is kept.
        /// </summary>
        public void RegisterClickCb(CallbackDefs.ObjDelegate inCb) {
            callback = inCb;
        }

        /// <summary>
        /// Builds a plane from a normal and a point and casts the ray against it. Unity's
        /// Plane.Raycast reports false when the ray is parallel or the hit lies behind the origin,
        /// and then the out point is zero.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint) {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(inRayOrigin, inRayDir);
            float distance = 0.0f;

            if(plane.Raycast(ray, out distance)) {
                outIntersectPoint = ray.GetPoint(distance);
                return true;
            } else {
                outIntersectPoint = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// Casts the given hand's current ray onto the content plane and returns the hit's world y
        /// minus the press-time hit y. The ray comes from the live VR system or hand tracking
        /// singletons, not from the press event.
        /// </summary>
        private float CalcControllerScrollDiffValue(CommonComponent.Hand inHand, bool inIsUseHandTracking) {
            Vector3 rayOrigin = Vector3.zero;
            Vector3 rayDir = Vector3.zero;

            // A hand value other than RIGHT or LEFT leaves origin and direction at zero.
            if (CommonComponent.Hand.RIGHT == inHand)
            {
                if(inIsUseHandTracking)
                {
                    rayOrigin = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    rayDir = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    rayOrigin = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    rayDir = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (CommonComponent.Hand.LEFT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    rayOrigin = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    rayDir = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    rayOrigin = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    rayDir = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            Vector3 intersectPoint;
            float pressAndScrollDiffValue = 0.0f;
            // The plane passes through the content's current position, with its normal opposite
            // the content's forward. On a miss the result stays zero, which puts the content back
            // at its press-time position for that frame.
            if(IsRayIntersectWithPlane(rayOrigin, rayDir, contentPlane.transform.position, -contentPlane.transform.forward, out intersectPoint)) {
                pressAndScrollDiffValue = intersectPoint.y - startToScrollPoint.y;
            }
            return pressAndScrollDiffValue;
        }
        /// <summary>
        /// Starts a drag for one hand. A press from the other hand while one is dragging is
        /// ignored, and so is a repeated press from the same hand.
        /// </summary>
        public void OnPressDown(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo) {
            if (CommonComponent.Hand.RIGHT == inHand)
            {
                if(isLeftHandPressedDown)
                {
                    return;
                }
                if (!isRightHandPressedDown)
                {
                    this.pressAndScrollDiffValue = 0.0f;
                    Vector3 rayOrigin = Vector3.zero;
                    Vector3 rayDir = Vector3.zero;
                    // A controller takes precedence when both managers are present, and its ray is
                    // read from the VR system singleton rather than from the event.
                    if(null != inInfo.RightControl.controlManager)
                    {
                        rayOrigin = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        rayDir = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if(null != inInfo.RightControl.handManager)
                    {
                        rayOrigin = inInfo.RightControl.handManager.HandRayObj.transform.position;
                        rayDir = inInfo.RightControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        // If neither source exists, the press is dropped without setting any
                        // pressed state.
                        Debug.LogError($"[{TAG}::OnPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }
                     
                    Vector3 intersectPoint;
                    // The pressed flag is set only when the ray hits the plane, so a missed press
                    // neither scrolls nor clicks.
                    if (IsRayIntersectWithPlane(rayOrigin, rayDir, contentPlane.transform.position, -contentPlane.transform.forward, out intersectPoint))
                    {
                        startToScrollPoint = intersectPoint;
                        // The local position, not the world position, is stored, because Update
                        // writes localPosition.
                        contentPlaneInitPos = contentPlane.transform.localPosition;
                        isRightHandPressedDown = true;
                    }
                }
            } 
            else if (CommonComponent.Hand.LEFT == inHand)
            {
                if (isRightHandPressedDown)
                {
                    return;
                }
                if (!isLeftHandPressedDown)
                {
                    this.pressAndScrollDiffValue = 0.0f;
                    Vector3 rayOrigin = Vector3.zero;
                    Vector3 rayDir = Vector3.zero;
                    if(null != inInfo.LeftControl.controlManager)
                    {
                        rayOrigin = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        rayDir = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if(null != inInfo.LeftControl.handManager)
                    {
                        rayOrigin = inInfo.LeftControl.handManager.HandRayObj.transform.position;
                        rayDir = inInfo.LeftControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError($"[{TAG}::OnPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }
                       
                    Vector3 intersectPoint;
                    if (IsRayIntersectWithPlane(rayOrigin, rayDir, contentPlane.transform.position, -contentPlane.transform.forward, out intersectPoint))
                    {
                        startToScrollPoint = intersectPoint;
                        contentPlaneInitPos = contentPlane.transform.localPosition;
                        isLeftHandPressedDown = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ends a press as a click. More than 0.05 world units of vertical drag counts as a scroll
        /// and returns without selecting or clearing flags; for example, 0.06 is a scroll and 0.03
        /// is a click.
        /// </summary>
        public void OnPressUp() {
            if(Mathf.Abs(pressAndScrollDiffValue) > 0.05f) {
                Debug.Log($"[{TAG}::OnPressUp] User srolled, so no need to select");
                return;
            }
            // The callback runs only if a pressed flag is still set when this is called; Update
            // also clears the flags when it sees the trigger or pinch released.
            if(!isLeftHandPressedDown && !isRightHandPressedDown)
            {
                Debug.Log($"[{TAG}::OnPressUp] Not press down but got press up");
                return;
            }
            else
            {
                // Both flags are cleared before invoking, so the callback sees the item as
                // released.
                isLeftHandPressedDown = isRightHandPressedDown = false;
            }
            callback?.Invoke(data);
        }
    }
}
