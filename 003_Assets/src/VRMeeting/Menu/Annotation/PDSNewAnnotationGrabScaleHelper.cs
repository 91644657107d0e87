/*
 * Lets a VR controller resize an annotation's background by grabbing one of its corner handles and
 * dragging. Hover callbacks raise start and end grab-scale events on the EventBus and toggle the
 * view's scaling effect. OnPressDown captures where the controller meets the handle plane and
 * where the background corners are at that moment. While a hand stays pressed, Update turns that
 * controller's movement on the plane into background units each frame and rewrites the corners
 * through the view. A release ends the drag and notifies the registered end callbacks; it can come
 * from OnPressUp, OnPressUpNoMatterHover, a setter that disallows the hand, or a missing
 * controller manager.
 */
using System.Collections.Generic;
using UnityEngine;

using VRMeeting;
using CommonComponent;
using VRMeeting.Events.Annotation;
using System;
using VRMeeting.PDS.Tool.Annotation;
// The PDS and NORVATEC notes share one view.
using PDSNewAnnotationMenuView = VRMeeting.NORVATEC.Tool.Annotation.NORVATECNewAnnotationMenuView;

namespace VRMeeting.Menu.Annotation
{
    public class PDSNewAnnotationGrabScaleHelper : MonoBehaviour
    {
        /// <summary>
        /// Invoked with the hand each time that hand starts a scale in OnPressDown;
        /// RegisterStartScaleWithHandCb keeps each delegate in the list at most once.
        /// </summary>
        private List<CallbackDefs.ObjDelegate> startScaleWithHandCallbacks = new List<CallbackDefs.ObjDelegate>();

        /// <summary>
        /// Invoked with the releasing hand from both release methods, so every release path reaches
        /// these callbacks.
        /// </summary>
        private List<CallbackDefs.ObjDelegate> endScaleWithHandCallbacks = new List<CallbackDefs.ObjDelegate>();

        /// <summary>
        /// The background corner this handle drags; Update uses it to decide which coordinates of
        /// the two stored corners receive the movement.
        /// </summary>
        [SerializeField]
        private AnnotationCorner corner;

        /// <summary>
        /// Its forward axis and position define the plane that controller positions are projected
        /// onto, so movement along that axis never changes the size.
        /// </summary>
        [SerializeField]
        private UnityEngine.Transform planeTrans;

        /// <summary>
        /// Reads and writes the background corners, supplies BgOneUnit, and shows or hides the
        /// scaling effect.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationMenuView menuView;

        /// <summary>
        /// Supplies the background transform used to convert movement into local axes and toggles
        /// dragging and the scaler colliders during a scale; its instance ID tags log lines.
        /// </summary>
        [SerializeField]
        private PDSNewAnnotationMenuController menuController;

        private bool isScaling;

        private bool allowScaleForRightHand = true;

        /// <summary>
        /// Turning right-hand scaling off while it is on ends any scale. A held press goes through
        /// the full release; otherwise only the end event is raised. The check runs before the
        /// field changes, and turning scaling on does nothing else.
        /// </summary>
        public bool AllowScaleForRightHand
        {
            get
            {
                return allowScaleForRightHand;
            }
            set
            {
                if (allowScaleForRightHand && !value)
                {
                    if (isRightPressDown)
                    {
                        RightHandReleaseTrigger();
                    }
                    else
                    {
                        EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(Hand.RIGHT));
                    }
                }
                allowScaleForRightHand = value;
            }
        }

        private bool allowScaleForLeftHand = true;

        /// <summary>
        /// Mirrors AllowScaleForRightHand for the left hand.
        /// </summary>
        public bool AllowScaleForLeftHand
        {
            get
            {
                return allowScaleForLeftHand;
            }
            set
            {
                if (allowScaleForLeftHand && !value)
                {
                    if (isLeftPressDown)
                    {
                        LeftHandReleaseTrigger();
                    }
                    else
                    {
                        EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(Hand.LEFT));
                    }
                }
                allowScaleForLeftHand = value;
            }
        }

        // Position when left controller click down
        private Vector3 leftControllerStartToScalePos;

        // Position when right controller click down
        private Vector3 rightControllerStartToScalePos;

        /// <summary>
        /// Background corners captured at press time. Update always adds the movement to these, not
        /// to the current corners, so each frame's result depends only on the total movement since
        /// the press. Both hands share them, so a second press overwrites the first hand's values.
        /// </summary>
        private UnityEngine.Vector2 startScaleUpperLeftCorner;

        private UnityEngine.Vector2 startScaleBottomRightCorner;

        /// <summary>
        /// Instance ID of the menu controller's game object, used only in log messages; it stays 0
        /// when menuController is not assigned.
        /// </summary>
        private long rootGameObjectId;

        private bool isRightPressDown = false;

        private bool isLeftPressDown = false;

        /// <summary>
        /// Last controller position read in Update, shared by both hand branches.
        /// </summary>
        private Vector3 controllerPos;

        /// <summary>
        /// Found and cached by SetEnableCollider on first use.
        /// </summary>
        private Collider selfCollider;

        private void Awake()
        {
            if (null != menuController)
            {
                rootGameObjectId = menuController.gameObject.GetInstanceID();
            }
        }

        /// <summary>
        /// For each allowed hand, raises the start event for the hovering hand and shows the
        /// scaling effect. The event is skipped only when that block's own hand is the hovering one
        /// and is already pressed. With both hands allowed, one call can raise the event twice;
        /// with neither allowed, it does nothing.
        /// </summary>
        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            if (allowScaleForRightHand)
            {
                if (inHand != Hand.RIGHT || !isRightPressDown)
                {
                    EventBus.TriggerEvent(new PDSNewAnnotationStartGrabScaleEvent(inHand));
                }
                menuView.ShowScalingEffect(true);
            }
            if (allowScaleForLeftHand)
            {
                if (inHand != Hand.LEFT || !isLeftPressDown)
                {
                    EventBus.TriggerEvent(new PDSNewAnnotationStartGrabScaleEvent(inHand));
                }
                menuView.ShowScalingEffect(true);
            }
        }

        /// <summary>
        /// A hover that ends while the same hand is still pressed leaves the scaling state alone;
        /// the release then comes from OnPressUp or OnPressUpNoMatterHover.
        /// </summary>
        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {
            if (inHand == Hand.RIGHT && !isRightPressDown)
            {
                EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(inHand));
                menuView.ShowScalingEffect(false);
            }
            if (inHand == Hand.LEFT && !isLeftPressDown)
            {
                EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(inHand));
                menuView.ShowScalingEffect(false);
            }
        }

        /// <summary>
        /// For an allowed hand, marks it pressed, stores its controller's projection onto the
        /// handle plane as the drag origin, captures the current background corners and invokes the
        /// start callbacks. A press from a disallowed hand changes nothing.
        /// </summary>
        public void OnPressDown(Hand inHand, InputInfo info)
        {
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressDown][Enter] inHand : " + inHand.ToString()+", GOID : "+rootGameObjectId.ToString());
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressDown] allowScaleForRightHand : " + allowScaleForRightHand.ToString()+ ", allowScaleForLeftHand : " + allowScaleForLeftHand.ToString());
            if (allowScaleForRightHand && inHand == Hand.RIGHT)
            {
                isRightPressDown = true;
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressDown] isRightPressDown : " + isRightPressDown.ToString()+", GOID : "+rootGameObjectId.ToString());
                // Projecting onto the plane keeps only in-plane movement; Update measures against
                // this same projected point.
                Plane plane = new Plane(planeTrans.forward, planeTrans.position);
                Vector3 closestPointOnRightControllerPlane = plane.ClosestPointOnPlane(VRSystem.instance.RightControllerManager.ControllerObj.transform.position);
                rightControllerStartToScalePos = closestPointOnRightControllerPlane;

                startScaleUpperLeftCorner = menuView.GetBgUpperLeftCorner();
                startScaleBottomRightCorner = menuView.GetBgBottomRightCorner();
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressDown] Execute start scale callbacks, GOID: "+rootGameObjectId.ToString());
                for (int i = 0; i < startScaleWithHandCallbacks.Count; i++)
                {
                    if (startScaleWithHandCallbacks[i] != null)
                    {
                        startScaleWithHandCallbacks[i](Hand.RIGHT);
                    }
                }
            }

            if (allowScaleForLeftHand && inHand == Hand.LEFT)
            {
                isLeftPressDown = true;
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressDown] isLeftPressDown : " + isLeftPressDown.ToString()+", GOID : "+rootGameObjectId.ToString());
                Plane plane2 = new Plane(planeTrans.forward, planeTrans.position);
                Vector3 closestPointOnLeftControllerPlane = plane2.ClosestPointOnPlane(VRSystem.instance.LeftControllerManager.ControllerObj.transform.position);
                leftControllerStartToScalePos = closestPointOnLeftControllerPlane;

                startScaleUpperLeftCorner = menuView.GetBgUpperLeftCorner();
                startScaleBottomRightCorner = menuView.GetBgBottomRightCorner();
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressDown] Execute start scale callbacks, GOID: "+rootGameObjectId.ToString());
                for (int i = 0; i < startScaleWithHandCallbacks.Count; i++)
                {
                    if (startScaleWithHandCallbacks[i] != null)
                    {
                        startScaleWithHandCallbacks[i](Hand.LEFT);
                    }
                }
            }
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressDown][Leave] GOID: "+rootGameObjectId.ToString());
        }

        /// <summary>
        /// Releases the given hand only if scaling is allowed for it. The release runs even if that
        /// hand was not pressed, so the end event and end callbacks can fire without a preceding
        /// start.
        /// </summary>
        public void OnPressUp(Hand inHand, InputInfo inInfo)
        {
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUp][Enter] inHand : " + inHand.ToString()+", GOID : "+rootGameObjectId.ToString());
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUp] allowScaleForRightHand : " + allowScaleForRightHand.ToString()+ ", allowScaleForLeftHand : " + allowScaleForLeftHand.ToString());
            if (allowScaleForRightHand && inHand == Hand.RIGHT)
            {
                RightHandReleaseTrigger();
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUp] isRightPressDown : " + isRightPressDown.ToString()+", GOID : "+rootGameObjectId.ToString());
            }

            if (allowScaleForLeftHand && inHand == Hand.LEFT)
            {
                LeftHandReleaseTrigger();
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUp] isLeftPressDown : " + isLeftPressDown.ToString()+", GOID : "+rootGameObjectId.ToString());
            }
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUp][Leave] GOID: "+rootGameObjectId.ToString());
        }

        /// <summary>
        /// Same release logic as OnPressUp, taking only the hand.
        /// </summary>
        public void OnPressUpNoMatterHover(Hand inHand)
        {
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUpNoMatterHover][Enter] inHand : " + inHand.ToString()+", GOID : "+rootGameObjectId.ToString());
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUpNoMatterHover] allowScaleForRightHand : " + allowScaleForRightHand.ToString()+ ", allowScaleForLeftHand : " + allowScaleForLeftHand.ToString());
            if (allowScaleForRightHand && inHand == Hand.RIGHT)
            {
                RightHandReleaseTrigger();
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUpNoMatterHover] isRightPressDown : " + isRightPressDown.ToString()+", GOID : "+rootGameObjectId.ToString());
            }

            if (allowScaleForLeftHand && inHand == Hand.LEFT)
            {
                LeftHandReleaseTrigger();
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUpNoMatterHover] isLeftPressDown : " + isLeftPressDown.ToString()+", GOID : "+rootGameObjectId.ToString());
            }
            Debug.Log("[PDSNewAnnotationGrabScaleHelper][OnPressUpNoMatterHover][Leave] GOID: "+rootGameObjectId.ToString());
        }

        /// <summary>
        /// Runs the left-hand block, then the right. While both hands are pressed, each applies its
        /// own movement to the shared start corners, and the right-hand result is the one left at
        /// the end of the frame.
        /// </summary>
        void Update()
        {
            if (allowScaleForLeftHand && isLeftPressDown)
            {
                var trackingDevice = VRSystem.instance.LeftControllerManager;
                
                // A missing controller manager releases the hand and returns, which also skips the
                // right-hand block for this frame.
                if (null != trackingDevice)
                {
                    controllerPos = trackingDevice.ControllerObj.transform.position;
                }
                else
                {
                    Debug.LogError("[PDSNewAnnotationGrabScaleHelper][Update] The controller manager is null, just release the left hand trigger");
                    LeftHandReleaseTrigger();
                    return;
                }

                Plane plane = new Plane(planeTrans.forward, planeTrans.position);
                // Movement since the press between two points on the same plane is turned into
                // background-local axes and divided by BgOneUnit. With an unscaled, unrotated
                // background and BgOneUnit 0.05, a 0.1 move along x gives 2 units.
                Vector3 vectorOfPosChange = plane.ClosestPointOnPlane(controllerPos) - leftControllerStartToScalePos;
                Vector3 vectorOfChangeInBg = menuController.BgTransform.InverseTransformVector(vectorOfPosChange) * (1 / menuView.BgOneUnit);
                // Each case moves only the coordinates belonging to the dragged corner, and the
                // opposite corner stays fixed. UpperLeft shifts the upper-left point by (x, y);
                // UpperRight shifts upper-left y and bottom-right x; BottomLeft shifts upper-left
                // x and bottom-right y; BottomRight shifts the bottom-right point.
                switch (corner)
                {
                    case AnnotationCorner.UpperLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, vectorOfChangeInBg.y), startScaleBottomRightCorner);
                        break;
                    case AnnotationCorner.UpperRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new UnityEngine.Vector2(0, vectorOfChangeInBg.y), startScaleBottomRightCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, 0));
                        break;
                    case AnnotationCorner.BottomLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, 0), startScaleBottomRightCorner + new UnityEngine.Vector2(0, vectorOfChangeInBg.y));
                        break;
                    case AnnotationCorner.BottomRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner, startScaleBottomRightCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, vectorOfChangeInBg.y));
                        break;
                }
                // Re-locks dragging and the scaler colliders on every pressed frame, passing this
                // handle's object, until a release turns them back on with null.
                this.menuController.SetCanDrag(false);
                this.menuController.SetEnableScalerCollider(false, gameObject);
            }

            // Same as the left-hand block, using the right controller and its own drag origin.
            if (allowScaleForRightHand && isRightPressDown)
            {
                var trackingDevice = VRSystem.instance.RightControllerManager; 
                if (null != trackingDevice)
                {
                    controllerPos = trackingDevice.ControllerObj.transform.position;
                }
                else
                {
                    Debug.LogError("[PDSNewAnnotationGrabScaleHelper][Update] The controller manager is null, just release the left hand trigger");
                    RightHandReleaseTrigger();
                    return;
                }

                Plane plane = new Plane(planeTrans.forward, planeTrans.position);
                Vector3 vectorOfPosChange = plane.ClosestPointOnPlane(controllerPos) - rightControllerStartToScalePos;
                Vector3 vectorOfChangeInBg = menuController.BgTransform.InverseTransformVector(vectorOfPosChange) * (1 / menuView.BgOneUnit);
                switch (corner)
                {
                    case AnnotationCorner.UpperLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, vectorOfChangeInBg.y), startScaleBottomRightCorner);
                        break;
                    case AnnotationCorner.UpperRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new UnityEngine.Vector2(0, vectorOfChangeInBg.y), startScaleBottomRightCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, 0));
                        break;
                    case AnnotationCorner.BottomLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, 0), startScaleBottomRightCorner + new UnityEngine.Vector2(0, vectorOfChangeInBg.y));
                        break;
                    case AnnotationCorner.BottomRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner, startScaleBottomRightCorner + new UnityEngine.Vector2(vectorOfChangeInBg.x, vectorOfChangeInBg.y));
                        break;
                }
                this.menuController.SetCanDrag(false);
                this.menuController.SetEnableScalerCollider(false, gameObject);
            }
        }

        // 左手执行结束点击放开时的逻辑
        private void LeftHandReleaseTrigger()
        {
            // Clearing the flag first stops Update from re-locking on later frames. None of these
            // steps checks AllowScaleForLeftHand, so the setter can call this while turning
            // scaling off.
            isLeftPressDown = false;
            EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(Hand.LEFT));
            menuView.ShowScalingEffect(false);
            this.menuController.SetCanDrag(true);
            this.menuController.SetEnableScalerCollider(true, null);
            for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
            {
                if (endScaleWithHandCallbacks[i] != null)
                {
                    endScaleWithHandCallbacks[i](Hand.LEFT);
                }
            }
        }

        // 右手执行结束点击放开时的逻辑
        private void RightHandReleaseTrigger()
        {
            // Mirrors LeftHandReleaseTrigger for the right hand.
            isRightPressDown = false;
            EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(Hand.RIGHT));
            menuView.ShowScalingEffect(false);
            this.menuController.SetCanDrag(true);
            this.menuController.SetEnableScalerCollider(true, null);
            for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
            {
                if (endScaleWithHandCallbacks[i] != null)
                {
                    endScaleWithHandCallbacks[i](Hand.RIGHT);
                }
            }
        }

        /// <summary>
        /// Removing an existing copy before adding keeps each delegate once and moves it to the
        /// end, so it runs after the others; a null delegate can be added but is skipped when
        /// callbacks run.
        /// </summary>
        public void RegisterStartScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startScaleWithHandCallbacks.Contains(inCb))
            {
                startScaleWithHandCallbacks.Remove(inCb);
            }
            startScaleWithHandCallbacks.Add(inCb);
        }

        /// <summary>
        /// Does nothing when the delegate is not registered.
        /// </summary>
        public void UnRegisterStartScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startScaleWithHandCallbacks.Contains(inCb))
            {
                startScaleWithHandCallbacks.Remove(inCb);
            }
        }

        /// <summary>
        /// Same once-only rule as RegisterStartScaleWithHandCb, applied to release callbacks.
        /// </summary>
        public void RegisterEndScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endScaleWithHandCallbacks.Contains(inCb))
            {
                endScaleWithHandCallbacks.Remove(inCb);
            }
            endScaleWithHandCallbacks.Add(inCb);
        }

        public void UnRegisterEndScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endScaleWithHandCallbacks.Contains(inCb))
            {
                endScaleWithHandCallbacks.Remove(inCb);
            }
        }

        /// <summary>
        /// Looks up the Collider on this object on first call and caches it. With no Collider
        /// present, the call does nothing and looks again on the next call.
        /// </summary>
        public void SetEnableCollider(bool inEnable)
        {
            if (null == selfCollider)
            {
                selfCollider = GetComponent<Collider>();
            }
            if (null != selfCollider)
            {
                selfCollider.enabled = inEnable;
                Debug.Log("[PDSNewAnnotationGrabScaleHelper][SetEnableCollider] Enable : " + inEnable.ToString());
            }
        }

        //当物体销毁时，将点击放开操作都触发一遍。
        //为了解决出现红色中心点和红色不对准，而且手柄也用不了的情况。
        private void OnDestroy()
        {
            // Raised for both hands without checking the press or allow flags, and without running
            // the release steps or end callbacks.
            EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(Hand.RIGHT));
            EventBus.TriggerEvent(new PDSNewAnnotationEndGrabScaleEvent(Hand.LEFT));
        }
    }
}
