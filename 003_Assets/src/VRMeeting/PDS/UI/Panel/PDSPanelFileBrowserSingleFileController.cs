/*
 * Drives one file entry in a file-browser list, showing the file and turning a pointer press into
 * either a selection or a vertical drag of the list. Setup fills the view from the file data and
 * keeps the slot for later callbacks. A hand-specific press records where the controller or
 * hand-tracking ray hit the parent content plane and where that plane sat. While the press is
 * held, Update re-casts the ray each frame and moves the content plane up or down by the change in
 * hit height times 1000. On release, OnPressUp selects the file and asks the slot to preview it
 * only if the drag stayed small, the plain OnPressDown was received and no hand-tracking pinch
 * drag is active.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Events.UI;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelFileBrowserSingleFileController : MonoBehaviour
    {
        [SerializeField]
        private PDSPanelFileBrowserSingleFileView view;
        /// <summary>
        /// Taken from the parent in Awake; this is the transform that scrolling moves.
        /// </summary>
        private Transform contentPlane;
        private PDSPanelFileBrowserFileListSlot slotRef;
        private FileOpUiEvents.SingleFileData data;
        /// <summary>
        /// Set only by the parameterless OnPressDown and cleared only by a completed selection in
        /// OnPressUp, so any early return there leaves it set.
        /// </summary>
        private bool isPressedDown;
        private bool isRightHandPressedDown;
        private bool isLeftHandPressedDown;
        /// <summary>
        /// One flag shared by both hands, holding the input source chosen at the latest press;
        /// Update uses it to wait for a pinch release or a trigger release, and
        /// CalcControllerScrollDiffValue uses it to pick the ray.
        /// </summary>
        private bool isUseHandTracking;
        /// <summary>
        /// World-space hit point on the content plane at press time; only its y is compared later.
        /// </summary>
        private Vector3 startToScrollPoint;
        private Vector3 contentPlaneInitPos;
        /// <summary>
        /// Vertical hit-point displacement in world units since the latest hand press; it is reset
        /// to 0 at each new press and read by OnPressUp against 0.05.
        /// </summary>
        public float pressAndScrollDiffValue;

        void Awake()
        {
            // Assumes the entry sits directly under the content transform that should move when
            // scrolled.
            this.contentPlane = this.transform.parent;
        }

        /// <summary>
        /// slotRef is also the plane used for later scroll deltas and the target of selection and
        /// focus calls.
        /// </summary>
        public void Setup(FileOpUiEvents.SingleFileData inData, PDSPanelFileBrowserFileListSlot inSlot)
        {
            this.slotRef = inSlot;
            this.data = inData;
            this.view.SetFileName(this.data.name);
            this.view.SetLastWriteTime(this.data.lastWriteTimeStamp);
            this.view.SetTypeIcon(this.data.name, inData.is360Video, inData.blobData);
        }

        public void SetValidArea(Collider inCollider)
        {
            this.view.SetValidArea(inCollider);
        }

        public void OnPressDown()
        {
            this.isPressedDown = true;
        }

        /// <summary>
        /// Only one hand can start a drag: a press is ignored while the other hand is dragging, and
        /// repeated presses of the same hand are ignored until it is released. The controller ray
        /// is read from VRSystem's controller manager, while the hand ray comes from inInfo.
        /// </summary>
        public void OnPressDown(Hand inHand, InputInfo inInfo)
        {
            if (Hand.RIGHT == inHand)
            {
                if (this.isLeftHandPressedDown)
                {
                    return;
                }

                if (false == this.isRightHandPressedDown)
                {
                    // Cleared before casting, so a delta left over from an earlier drag cannot
                    // block the selection check in OnPressUp.
                    this.pressAndScrollDiffValue = 0f;
                    var tempRayOrigin = Vector3.zero;
                    var tempRayDir = Vector3.zero;
                    if (null != inInfo.RightControl.controlManager)
                    {
                        tempRayOrigin = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        tempRayDir = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                        this.isUseHandTracking = false;
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        tempRayOrigin = inInfo.RightControl.handManager.HandRayObj.transform.position;
                        tempRayDir = inInfo.RightControl.handManager.HandRayObj.transform.forward;
                        this.isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[PDSPanelFileBrowserSingleFileController][OnPressDown] Both controlManager and handManager are null");
                        this.isUseHandTracking = false;
                        return;
                    }

                    Vector3 tempIntersectPoint;
                    // The plane passes through the content's position with a normal opposite its
                    // forward. If the ray is parallel to it or points away, no drag starts and the
                    // hand flag stays false.
                    if (this.IsRayIntersectWithPlane(tempRayOrigin, tempRayDir,
                                                     this.contentPlane.transform.position,
                                                     -this.contentPlane.transform.forward,
                                                     out tempIntersectPoint))
                    {
                        this.startToScrollPoint = tempIntersectPoint;
                        this.contentPlaneInitPos = this.contentPlane.transform.localPosition;
                        this.isRightHandPressedDown = true;
                    }
                }
            }

            if (Hand.LEFT == inHand)
            {
                if (this.isRightHandPressedDown)
                {
                    return;
                }

                if (false == this.isLeftHandPressedDown)
                {
                    this.pressAndScrollDiffValue = 0f;
                    var tempRayOrigin = Vector3.zero;
                    var tempRayDir = Vector3.zero;
                    if (null != inInfo.LeftControl.controlManager)
                    {
                        tempRayOrigin = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        tempRayDir = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                        this.isUseHandTracking = false;
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        tempRayOrigin = inInfo.LeftControl.handManager.HandRayObj.transform.position;
                        tempRayDir = inInfo.LeftControl.handManager.HandRayObj.transform.forward;
                        this.isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[PDSPanelFileBrowserSingleFileController][OnPressDown] Both controlManager and handManager are null");
                        this.isUseHandTracking = false;
                        return;
                    }

                    Vector3 tempIntersectPoint;
                    if (this.IsRayIntersectWithPlane(tempRayOrigin, tempRayDir,
                                                     this.contentPlane.transform.position,
                                                     -this.contentPlane.transform.forward,
                                                     out tempIntersectPoint))
                    {
                        this.startToScrollPoint = tempIntersectPoint;
                        this.contentPlaneInitPos = this.contentPlane.transform.localPosition;
                        this.isLeftHandPressedDown = true;
                    }
                }
            }
        }

        /// <summary>
        /// The guards in OnPressDown keep at most one hand flag set, so the right branch returning
        /// early never hides an active left drag.
        /// </summary>
        void Update()
        {
            if (this.isRightHandPressedDown)
            {
                // Recomputed every frame from the current ray, so the offset is absolute from the
                // press point rather than accumulated.
                this.pressAndScrollDiffValue = this.CalcControllerScrollDiffValue(Hand.RIGHT, this.isUseHandTracking);
                if (this.isUseHandTracking)
                {
                    // The release frame still falls through to the position update below, so the
                    // last delta is applied before the drag ends.
                    if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
                    {
                        this.isRightHandPressedDown = false;
                    }
                }
                else if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    this.isRightHandPressedDown = false;
                }

                // Only y changes, measured from the position saved at press. For example, if the
                // hit point rose 0.02 since the press, the content moves up 20 local units from
                // where it started.
                this.contentPlane.transform.localPosition = new Vector3(this.contentPlaneInitPos.x,
                                                                        this.contentPlaneInitPos.y + this.pressAndScrollDiffValue * 1000f,
                                                                        this.contentPlaneInitPos.z);
                return;
            }

            if (this.isLeftHandPressedDown)
            {
                this.pressAndScrollDiffValue = this.CalcControllerScrollDiffValue(Hand.LEFT, this.isUseHandTracking);
                if (this.isUseHandTracking)
                {
                    if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
                    {
                        this.isLeftHandPressedDown = false;
                    }
                }
                else if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                {
                    this.isLeftHandPressedDown = false;
                }

                this.contentPlane.transform.localPosition = new Vector3(this.contentPlaneInitPos.x,
                                                                        this.contentPlaneInitPos.y + this.pressAndScrollDiffValue * 1000f,
                                                                        this.contentPlaneInitPos.z);
            }
        }

        /// <summary>
        /// The checks run in order: drag size, then a matching press, then an active pinch drag on
        /// the slot's scroll helper. Each check can cancel the selection.
        /// </summary>
        public void OnPressUp()
        {
            // For example, a delta of -0.06 counts as a scroll and is not selected, while 0.03
            // continues. The value is whatever the last hand drag left, since only a new hand
            // press resets it.
            if (Mathf.Abs(this.pressAndScrollDiffValue) > 0.05f)
            {
                Debug.Log("[PDSPanelFileBrowserSingleFileController][OnPressUp] User srolled, so no need to select");
                return;
            }

            if (false == this.isPressedDown)
            {
                Debug.Log("[PDSPanelFileBrowserSingleFileController][OnPressUp] Not press down but got press up");
                return;
            }

            if (null != this.slotRef && null != this.slotRef.PointAtScrollHelper)
            {
                if (this.slotRef.PointAtScrollHelper.HandTrackingRightPinched ||
                    this.slotRef.PointAtScrollHelper.HandTrackingLeftPinched)
                {
                    Debug.Log("[PDSPanelFileBrowserSingleFileController][OnPressUp] Hand tracking pinch to dragging, no need to execute select");
                    return;
                }
            }

            Debug.Log("[PDSPanelFileBrowserSingleFileController][OnPressUp]");
            this.isPressedDown = false;
            if (null != this.slotRef)
            {
                // The slot clears the other entries first, then this view is marked, so this
                // entry's selection is set last.
                this.slotRef.UnSelectedAll();
            }

            this.SetSelected();
            if (null != this.slotRef)
            {
                this.slotRef.ShowFileInPreviewSlot(this.data);
            }
        }

        public void SetSelected()
        {
            this.view.SetSelected();
        }

        public void SetUnSelected()
        {
            this.view.SetUnSelected();
        }

        /// <summary>
        /// Virtual, so subclasses can change what a click does.
        /// </summary>
        public virtual void OnBtnClickToMakeFocus()
        {
            if (null != this.slotRef)
            {
                this.slotRef.MakeParentWindowFocus();
            }
        }

        /// <summary>
        /// Unity's Plane(normal, point) and Plane.Raycast give the distance along the ray; on a
        /// miss the out point is Vector3.zero and the caller ignores it.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir,
                                             Vector3 inPlanePoint, Vector3 inPlaneNormal,
                                             out Vector3 outIntersectPoint)
        {
            var tempPlane = new Plane(inPlaneNormal, inPlanePoint);
            var tempRay = new Ray(inRayOrigin, inRayDir);
            float tempDistance = 0f;
            if (tempPlane.Raycast(tempRay, out tempDistance))
            {
                outIntersectPoint = tempRay.GetPoint(tempDistance);
                return true;
            }

            outIntersectPoint = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Re-casts against the slot's plane, not the content plane whose position this class
        /// changes while scrolling. When inIsUseHandTracking is true, hand rays come from
        /// HandTrackingSystem rather than from the press's InputInfo.
        /// </summary>
        private float CalcControllerScrollDiffValue(Hand inHand, bool inIsUseHandTracking)
        {
            var tempRayOrigin = Vector3.zero;
            var tempRayDir = Vector3.zero;
            if (Hand.RIGHT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    tempRayOrigin = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    tempRayDir = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    tempRayOrigin = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    tempRayDir = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    tempRayOrigin = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    tempRayDir = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    tempRayOrigin = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    tempRayDir = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            Vector3 tempIntersectPoint;
            float tempDiffValue = 0f;
            if (this.IsRayIntersectWithPlane(tempRayOrigin, tempRayDir,
                                             this.slotRef.transform.position,
                                             -this.slotRef.transform.forward,
                                             out tempIntersectPoint))
            {
                // Only the vertical difference counts, so sideways pointer motion does not scroll.
                // A miss returns 0, which puts the content back at its press-time position. For
                // example, a start y of 1.20 and a current y of 1.17 give -0.03.
                tempDiffValue = tempIntersectPoint.y - this.startToScrollPoint.y;
            }

            return tempDiffValue;
        }

        public void SetEnableVisual(bool inEnable)
        {
            this.view.SetEnableVisual(inEnable);
        }
    }
}
