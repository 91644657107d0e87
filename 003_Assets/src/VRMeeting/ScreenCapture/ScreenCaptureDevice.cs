/*
 * Spawns, attaches and removes a handheld screen-capture tool in response to event-bus requests,
 * and hides the ScreenCaptureOnly layer from the headset eye cameras at start. A create event
 * instantiates the tool prefab, records which hand owns it and parents it to that controller, or
 * to the head camera when that hand is in hand-tracking mode. Every frame, Update first reads the
 * H key to flip the held/free flag and publish ScreenCaptureHoldingEvent. It then reparents the
 * tool to the world root, a detected hand ray, the head camera or the controller. The tool's
 * follow-mode setup runs only when its parent actually changes.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Events.ScreenCapture;

namespace VRMeeting.ScreenCapture
{
    public class ScreenCaptureDevice : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and readable without a reference; set on
        /// create and cleared on destroy.
        /// </summary>
        public static bool IsScreenCaptureToolOpened;
        /// <summary>
        /// Set by the latest create event; Update reads it to decide which side's hand and
        /// controller the tool follows.
        /// </summary>
        Hand currentHand = Hand.RIGHT;
        GameObject cameraTool;
        ScreenCaptureController screenCaptureController;
        /// <summary>
        /// False leaves the tool detached at the scene root, and true makes it follow a hand or
        /// controller. Creation resets it to false and the H key toggles it.
        /// </summary>
        public bool isScreenCaptureControllerOnHand = false;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps both handlers registered only
        /// while this component is enabled.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StartListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StopListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
        }

        private void Start()
        {
            //let screenCapture hmd to only capture the cameras of users
            InitUserEyesCameraCullingMask();
        }

        void InitUserEyesCameraCullingMask()
        {
            var members = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObjs;
            // Inverting the single-layer mask sets every bit except ScreenCaptureOnly, so each eye
            // camera renders everything but that layer.
            int cullingMask = ~LayerMask.GetMask("ScreenCaptureOnly");
            for (int i = 0; i < members.Length; i++)
            {
                members[i].GetComponent<Camera>().cullingMask = cullingMask;
            }
        }

        /// <summary>
        /// The toggle runs first so an H press is reflected by the reparenting in the same frame.
        /// </summary>
        void Update()
        {
            ToggleAttachToBodyTransform();
            UpdateScreenCaptureTransformForHandTracking();
        }

        void OnCreateScreenCaptureTool(CreateScreenCaptureToolEvent theEvent)
        {
            CreateScreenCaptureTool(theEvent.targetHand);
        }

        void OnDestroyScreenCaptureTool(DestroyScreenCaptureToolEvent theEvent)
        {
            DestroyScreenCaptureTool();
        }

        void CreateScreenCaptureTool(Hand targetHand)
        {
            IsScreenCaptureToolOpened = true;
            currentHand = targetHand;
            // Listeners are told the tool starts out not held. The next Update therefore detaches
            // the new tool to the scene root until H is pressed.
            isScreenCaptureControllerOnHand = false;
            EventBus.TriggerEvent(new ScreenCaptureHoldingEvent(isScreenCaptureControllerOnHand));

            cameraTool = Instantiate(VRMeetingPrefabManager.instance.ToolPrefabsCategory.screenCapturerPrefab);
            screenCaptureController = cameraTool.GetComponent<ScreenCaptureController>();
            // Hand tracking counts as active only when the requesting side's controller manager
            // reports ControllerTrackingType.Hands.
            bool isUseHandTracking = (targetHand == Hand.LEFT ? VRSystem.instance.LeftControllerManager.TrackingType()
                                                              : VRSystem.instance.RightControllerManager.TrackingType()) == ControllerTrackingType.Hands;
            if (isUseHandTracking)
            {
                // With no controller object to follow in hand-tracking mode, the tool is first
                // attached to the head camera.
                cameraTool.transform.SetParent(VRSystem.instance.HmdManager.CameraHeadObj.transform);
                screenCaptureController.CurrentHoldHand = targetHand;
            }
            else
            {
                switch (targetHand)
                {
                    case Hand.LEFT:
                        cameraTool.transform.SetParent(VRSystem.instance.LeftControllerManager.ControllerObj.transform);
                        screenCaptureController.CurrentHoldHand = Hand.LEFT;
                        break;
                    case Hand.RIGHT:
                        cameraTool.transform.SetParent(VRSystem.instance.RightControllerManager.ControllerObj.transform);
                        screenCaptureController.CurrentHoldHand = Hand.RIGHT;
                        break;
                }
            }
        }

        void DestroyScreenCaptureTool()
        {
            IsScreenCaptureToolOpened = false;
            // Once destroyed, the kept reference compares equal to null under Unity's overloaded
            // equality, so the per-frame update returns early.
            if (cameraTool != null)
                Destroy(cameraTool);
        }

        void ToggleAttachToBodyTransform()
        {
            if (Input.GetKeyDown(KeyCode.H))
            {
                isScreenCaptureControllerOnHand = !isScreenCaptureControllerOnHand;
                EventBus.TriggerEvent(new ScreenCaptureHoldingEvent(isScreenCaptureControllerOnHand));
            }
        }

        void UpdateScreenCaptureTransformForHandTracking()
        {
            if(cameraTool == null || screenCaptureController == null)
            {
                return;
            }
            // The tool is reparented only when its parent differs, so each follow-mode setup
            // method runs once per change rather than every frame.
            void CheckParentAndSetTransformFollowMode(Transform parent, System.Action followModeAction)
            {
                var trans = screenCaptureController.transform;
                if (trans.parent != parent)
                {
                    trans.SetParent(parent);
                    followModeAction?.Invoke();
                }
            }
            if (isScreenCaptureControllerOnHand == false)
            {
                // A null parent moves the tool to the scene root, leaving it where it is in the
                // world.
                CheckParentAndSetTransformFollowMode(null, screenCaptureController.SetAsNoTrackingModeTransform);
                return;
            }

            var cameraHeadTrans = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            var leftHandRayTrans = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform;
            var rightHandRayTrans = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
            var leftControllerTrans = VRSystem.instance.LeftControllerManager.ControllerObj.transform;
            var rightControllerTrans = VRSystem.instance.RightControllerManager.ControllerObj.transform;
            switch (currentHand)
            {
                case Hand.LEFT:
                    // The order of preference is the detected hand's ray first. If the hand is
                    // lost while the controller is still in hand-tracking mode, the head camera is
                    // used; otherwise the physical controller.
                    if (HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                    {
                        CheckParentAndSetTransformFollowMode(leftHandRayTrans, screenCaptureController.SetAsHandTrackingModeTransform);
                    }
                    else                //if no hand detected, use controller tracking
                    {
                        if(VRSystem.instance.LeftControllerManager.TrackingType() == ControllerTrackingType.Hands)
                        {
                            CheckParentAndSetTransformFollowMode(cameraHeadTrans, screenCaptureController.SetAsControllerModeTransform);
                        }
                        else
                        {
                            CheckParentAndSetTransformFollowMode(leftControllerTrans, screenCaptureController.SetAsControllerModeTransform);
                        }
                    }
                    break;
                case Hand.RIGHT:
                    if (HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                    {
                        CheckParentAndSetTransformFollowMode(rightHandRayTrans, screenCaptureController.SetAsHandTrackingModeTransform);
                    }
                    else                //if no hand detected, use controller tracking
                    {
                        if(VRSystem.instance.RightControllerManager.TrackingType() == ControllerTrackingType.Hands)
                        {
                            CheckParentAndSetTransformFollowMode(cameraHeadTrans, screenCaptureController.SetAsControllerModeTransform);
                        }
                        else
                        {
                            CheckParentAndSetTransformFollowMode(rightControllerTrans, screenCaptureController.SetAsControllerModeTransform);
                        }
                    }
                    break;
            }
        }
    }
}
