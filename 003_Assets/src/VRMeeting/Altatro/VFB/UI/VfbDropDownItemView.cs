/*
 * A single dropdown item. Clicking it runs a registered callback with the item's data. Dragging it
 * with a controller pointer or a tracked-hand ray scrolls the item's parent, and with it every
 * sibling item. A hand-specific OnPressDown records where the ray meets the parent's plane. Each
 * frame after that, Update measures how far the ray's hit point has moved vertically and shifts
 * the parent by that amount, until the trigger or pinch is released. OnPressUp treats a large drag
 * as a scroll rather than a click. Update also keeps this item's colliders enabled only while they
 * overlap a given area.
 */
using UnityEngine;
using TMPro;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDropDownItemView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI itemText;

        /// <summary>
        /// The area collider whose bounds decide, in Update, whether this item's colliders stay
        /// enabled.
        /// </summary>
        [SerializeField]
        private Collider validArea;
        [SerializeField]
        private Collider[] selfColliders;

        /// <summary>
        /// The value passed back through the click callback.
        /// </summary>
        protected object data;
        protected CallbackDefs.ObjDelegate callback;

        private bool isRightHandPressedDown = false;
        private bool isLeftHandPressedDown = false;
        private bool isUseHandTracking = false;
        /// <summary>
        /// The world-space point on the content plane where the drag began. contentPlaneInitPos
        /// holds the plane's local position at that moment.
        /// </summary>
        private Vector3 startToScrollPoint;
        private Vector3 contentPlaneInitPos;
        /// <summary>
        /// The world-space vertical movement of the ray's hit point since the drag began. OnPressUp
        /// uses it to tell a scroll from a click.
        /// </summary>
        public float pressAndScrollDiffValue = 0f;

        /// <summary>
        /// The parent transform, set in Awake. Scrolling moves this parent, so every item under it
        /// moves together.
        /// </summary>
        private Transform contentPlane;
        /// <summary>
        /// Set by the parameterless OnPressDown. OnPressUp requires it before it treats a release
        /// as a click.
        /// </summary>
        private bool isPressedDown = false;

        virtual protected void Awake()
        {
            // The item must already be parented when Awake runs. The list controllers instantiate
            // items directly under their root, which meets this.
            contentPlane = transform.parent;
        }

        private void Update()
        {
            if (null == validArea || null == selfColliders)
            {
                return;
            }

            // A collider is enabled only while its bounds overlap validArea. Physics raycasts skip
            // disabled colliders, so items scrolled out of that area cannot be pointed at. The
            // flag is written only when it changes.
            for (int i = 0; i < selfColliders.Length; i++)
            {
                if (selfColliders[i].bounds.Intersects(validArea.bounds))
                {
                    if (selfColliders[i].enabled == false)
                    {
                        selfColliders[i].enabled = true;
                    }
                }
                else
                {
                    if (selfColliders[i].enabled == true)
                    {
                        selfColliders[i].enabled = false;
                    }
                }
            }

            // Only one hand drags at a time. OnPressDown refuses a press from one hand while the
            // other is dragging.
            if (isRightHandPressedDown)
            {
                pressAndScrollDiffValue = CalcControllerScrollDiffValue(CommonComponent.Hand.RIGHT, isUseHandTracking);

                if (isUseHandTracking)
                {
                    // Releasing ends the drag, but the position update below still runs in this
                    // frame, so the final offset is applied.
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
                // The world vertical difference is scaled by 1000 into a local y offset from the
                // position the plane had when the press began. For example, 0.02 moves it up by 20
                // local units. x and z are left unchanged.
                contentPlane.transform.localPosition = new Vector3(contentPlaneInitPos.x, contentPlaneInitPos.y + (pressAndScrollDiffValue * 1000f), contentPlaneInitPos.z);
            }
            else if (isLeftHandPressedDown)
            {
                pressAndScrollDiffValue = CalcControllerScrollDiffValue(CommonComponent.Hand.LEFT, isUseHandTracking);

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
                contentPlane.transform.localPosition = new Vector3(contentPlaneInitPos.x, contentPlaneInitPos.y + (pressAndScrollDiffValue * 1000f), contentPlaneInitPos.z);
            }
        }

        public void SetText(string inText)
        {
            itemText.text = inText;
        }

        virtual public void SetData(object inData)
        {
            data = inData;
        }

        virtual public object GetData()
        {
            return data;
        }

        public void RegisterClickCb(CallbackDefs.ObjDelegate inCb)
        {
            callback = inCb;
        }

        public void ClearClickCb()
        {
            callback = null;
        }

        /// <summary>
        /// The callback runs once and is then cleared, so a second click does nothing until
        /// RegisterClickCb is called again.
        /// </summary>
        virtual public void OnDropDownItemBtnClick()
        {
            if (null != callback)
            {
                callback(data);
            }
            ClearClickCb();
        }

        /// <summary>
        /// This marks a press so that OnPressUp may click. It is separate from the hand-specific
        /// overload, which starts scroll tracking.
        /// </summary>
        public void OnPressDown()
        {
            isPressedDown = true;
        }

        public void OnPressDown(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            // A press from this hand is ignored while the left hand is dragging, and a repeated
            // press while this hand is already dragging does not restart the drag.
            if (CommonComponent.Hand.RIGHT == inHand)
            {
                if (isLeftHandPressedDown)
                {
                    return;
                }
                if (!isRightHandPressedDown)
                {
                    // Reset so that a new drag starts from zero movement.
                    pressAndScrollDiffValue = 0f;

                    Vector3 tempRayOrigin = Vector3.zero;
                    Vector3 tempRayDir = Vector3.zero;
                    // The controller pointer is used when a controller manager is present, and its
                    // ray is read from VRSystem. Otherwise the hand ray is used. isUseHandTracking
                    // then chooses both the release input and the ray source in Update.
                    if (null != inInfo.RightControl.controlManager)
                    {
                        tempRayOrigin = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        tempRayDir = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        tempRayOrigin = inInfo.RightControl.handManager.HandRayObj.transform.position;
                        tempRayDir = inInfo.RightControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[VfbDropDownItemView][OnPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }

                    Vector3 tempIntersectPoint = Vector3.zero;
                    // The plane passes through the content plane's position with -forward as its
                    // normal. If the ray misses the plane, the pressed flag stays false and no
                    // drag begins.
                    if (IsRayIntersectWithPlane(tempRayOrigin, tempRayDir, contentPlane.transform.position, -contentPlane.transform.forward, out tempIntersectPoint))
                    {
                        startToScrollPoint = tempIntersectPoint;
                        contentPlaneInitPos = contentPlane.transform.localPosition;
                        isRightHandPressedDown = true;
                    }
                }
            }
            else if(CommonComponent.Hand.LEFT == inHand)
            {
                if (isRightHandPressedDown)
                {
                    return;
                }
                if (!isLeftHandPressedDown)
                {
                    pressAndScrollDiffValue = 0f;

                    Vector3 tempRayOrigin = Vector3.zero;
                    Vector3 tempRayDir = Vector3.zero;
                    if (null != inInfo.LeftControl.controlManager)
                    {
                        tempRayOrigin = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        tempRayDir = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        tempRayOrigin = inInfo.LeftControl.handManager.HandRayObj.transform.position;
                        tempRayDir = inInfo.LeftControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[VfbDropDownItemView][OnPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }

                    Vector3 tempIntersectPoint = Vector3.zero;
                    if (IsRayIntersectWithPlane(tempRayOrigin, tempRayDir, contentPlane.transform.position, -contentPlane.transform.forward, out tempIntersectPoint))
                    {
                        startToScrollPoint = tempIntersectPoint;
                        contentPlaneInitPos = contentPlane.transform.localPosition;
                        isLeftHandPressedDown = true;
                    }
                }
            }
        }

        public void OnPressUp()
        {
            // More than 0.05 world units of vertical movement counts as a scroll and suppresses
            // the click. For example, 0.03 still clicks, while 0.06 does not.
            if (Mathf.Abs(pressAndScrollDiffValue) > 0.05f)
            {
                Debug.Log("[VfbDropDownItemView][OnPressUp] User srolled, so no need to select");
                isPressedDown = false;
                return;
            }

            // A press-up with no matching parameterless press-down does not click.
            if (false == isPressedDown)
            {
                Debug.Log("[VfbDropDownItemView][OnPressUp] Not press down but got press up");
                return;
            }
            isPressedDown = false;
            OnDropDownItemBtnClick();
        }

        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            // Unity's Plane.Raycast returns false when the ray is parallel to the plane or the
            // plane lies behind the ray's origin.
            Plane tempPlane = new Plane(inPlaneNormal, inPlanePoint);
            Ray tempRay = new Ray(inRayOrigin, inRayDir);
            float tempEnter = 0f;
            if (tempPlane.Raycast(tempRay, out tempEnter))
            {
                outIntersectPoint = tempRay.GetPoint(tempEnter);
                return true;
            }
            outIntersectPoint = Vector3.zero;
            return false;
        }

        /// <summary>
        /// The current ray is read from the same kind of source used at press time. A miss returns
        /// 0, and Update then puts the content back at its start position.
        /// </summary>
        private float CalcControllerScrollDiffValue(CommonComponent.Hand inHand, bool inIsUseHandTracking)
        {
            Vector3 tempRayOrigin = Vector3.zero;
            Vector3 tempRayDir = Vector3.zero;

            if (CommonComponent.Hand.RIGHT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    tempRayOrigin = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    tempRayDir = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    tempRayOrigin = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    tempRayDir = CommonComponent.VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (CommonComponent.Hand.LEFT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    tempRayOrigin = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    tempRayDir = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    tempRayOrigin = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    tempRayDir = CommonComponent.VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            Vector3 tempIntersectPoint = Vector3.zero;
            float tempDiffValue = 0f;
            if (IsRayIntersectWithPlane(tempRayOrigin, tempRayDir, contentPlane.transform.position, -contentPlane.transform.forward, out tempIntersectPoint))
            {
                // Only the y axis is compared. For example, a start hit at y 1.20 and a current
                // hit at y 1.26 give 0.06.
                tempDiffValue = tempIntersectPoint.y - startToScrollPoint.y;
            }

            return tempDiffValue;
        }
    }
}
