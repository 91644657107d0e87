/*
 * Floating gizmo that follows a target object and lets the user pick move, rotate or scale handles
 * with a controller. Each frame it checks whether the target has been destroyed, copies the
 * target's pose, and scales itself by distance to the headset so its apparent size stays steady.
 * Hover and trigger events from the three views drive the highlight states, and a trigger hands
 * the target, axis and current mode to an algorithm component added in Awake. When nothing is
 * hovered or dragged for timeoutToIdle seconds, every handle view is hidden and the idle view is
 * shown, and hovering that idle view brings back the view for the current mode.
 */
using CommonComponent;
using UnityEngine;

namespace ModelInteraction
{
    public class GeneralObjectInteractionController : MonoBehaviour
    {
        [SerializeField]
        private float formalDistance = 1.0f;
        [SerializeField]
        private GeneralObjectInteractionView moveView;
        [SerializeField]
        private GeneralObjectInteractionView rotateView;
        [SerializeField]
        private GeneralObjectInteractionView scaleView;
        [SerializeField]
        private InteractionIdleView idleView;
        [SerializeField]
        private float timeoutToIdle = 5.0f;
        [SerializeField]
        private bool enableIdleTimer;
        /// <summary>
        /// Cleared by LockIdleTimer to pause the countdown regardless of enableIdleTimer.
        /// </summary>
        private bool idleTimerOnOff = true;
        private Transform playerCamTransform;
        private GeneralInteractionMode interactionMode;
        private bool isTargetSet;
        /// <summary>
        /// Kept as a string so the null callback can still report which object vanished after the
        /// reference is gone.
        /// </summary>
        private string trackingObjectInstanceId;
        private GeneralObjectInteractionAlgorithmModel interactionModel;
        private float scaleFactor = 1.0f;

        private InteractionViewComponent interactingViewComponent;
        /// <summary>
        /// Set when a trigger names a whole group of view components; the single-component field is
        /// used otherwise.
        /// </summary>
        private InteractionViewComponent[] interactingViewComponents;
        /// <summary>
        /// Tells OnStopInteraction that a new trigger already reset the previous views, so it must
        /// not reset them again.
        /// </summary>
        private bool resetPreviousViewByTrigger;
        private float idleTimer;
        private bool isInteracting;

        private GameObject targetObject;
        private bool isOriginalModel;
        private System.Action<string> onTrackingObjectNullCallback;
        private System.Action<GameObject> onStartInteractionCallback;
        private System.Action<GameObject> onStopInteractionCallback;

        public GameObject TargetObject
        {
            get => targetObject;
            set
            {
                targetObject = value;
                isTargetSet = true;
                // Assigning null here throws, because GetInstanceID is called on the new value.
                trackingObjectInstanceId = targetObject.GetInstanceID().ToString();
            }
        }
        public bool IsOriginalModel { get => isOriginalModel; set => isOriginalModel = value; }
        public float ScaleFactor { get => scaleFactor; set => scaleFactor = value; }
        public System.Action<string> OnTrackingObjectNullCallback { set => onTrackingObjectNullCallback = value; }
        public System.Action<GameObject> OnStartInteractionCallback { set => onStartInteractionCallback = value; }
        public System.Action<GameObject> OnStopInteractionCallback { set => onStopInteractionCallback = value; }

        private void Awake()
        {
            // The model component must exist before any view can fire a trigger callback into it.
            InitInteractionAlgorithmModel();
            playerCamTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            moveView.Init(OnTriggerInterfaceCallback, OnHoverEnterCallback, OnHoverExitCallback, OnHoverStayCallback);
            rotateView.Init(OnTriggerInterfaceCallback, OnHoverEnterCallback, OnHoverExitCallback, OnHoverStayCallback);
            scaleView.Init(OnTriggerInterfaceCallback, OnHoverEnterCallback, OnHoverExitCallback, OnHoverStayCallback);
            idleView.Init(OnHoverIdleEnter, OnHoverIdleExit, OnHoverIdleStay);
        }

        private void Start()
        {
            moveView.Enable();
            rotateView.Disable();
            scaleView.Disable();
            idleView.Disable();
            // Snaps to the target before the first frame so the gizmo does not appear at its scene
            // position.
            FollowTarget();
            idleTimer = timeoutToIdle;
        }

        private void Update()
        {
            // Runs before FollowTarget, which silently skips a destroyed target.
            CheckTrackingObjectStatus();
            FollowTarget();
            UpdateIdleTimer();
        }

        private void UpdateIdleTimer()
        {
            // The idleTimer >= 0 check stops the countdown once it has run out, so the views are
            // swapped once rather than every frame, until some event resets the timer.
            if (enableIdleTimer == true && idleTimer >= 0.0f && idleTimerOnOff == true && isInteracting == false)
            {
                idleTimer -= Time.deltaTime;
                if (idleTimer < 0.0f)
                {
                    moveView.Disable();
                    rotateView.Disable();
                    scaleView.Disable();
                    idleView.Enable();
                }
            }
        }

        private void InitInteractionAlgorithmModel()
        {
            interactionModel = this.gameObject.AddComponent<GeneralObjectInteractionAlgorithmModel>();
            interactionModel.OnStartInteractionCallback = OnStartInteraction;
            interactionModel.OnStopInteractionCallback = OnStopInteraction;
        }

        private void CheckTrackingObjectStatus()
        {
            if (isTargetSet == false)
            {
                return;
            }

            // Once a target has been set, the callback fires on every frame for as long as the
            // target stays null, because isTargetSet is never cleared.
            if(targetObject == null)
            {
                if (onTrackingObjectNullCallback != null)
                {
                    onTrackingObjectNullCallback(trackingObjectInstanceId);
                }
            }
        }

        private void FollowTarget()
        {
            if(targetObject == null)
            {
                return;
            }

            this.transform.position = targetObject.transform.position;
            this.transform.rotation = targetObject.transform.rotation;
            // Scale grows linearly with distance to the headset; for example, a target 3 m away
            // with formalDistance 1.5 gives a uniform scale of 2.
            this.transform.localScale = Vector3.one * Vector3.Distance(targetObject.transform.position, playerCamTransform.position) / formalDistance;
        }

        private void OnStartInteraction(GameObject obj)
        {
            if (onStartInteractionCallback != null)
            {
                onStartInteractionCallback(obj);
                isInteracting = true;
            }
        }

        private void OnStopInteraction(GameObject obj)
        {
            if (onStopInteractionCallback != null)
            {
                onStopInteractionCallback(obj);
            }

            // When a new trigger already reset the previous views, the flag is consumed and the
            // method returns early, leaving the new interaction's view reference, isInteracting
            // and the timer untouched.
            if (resetPreviousViewByTrigger == true)
            {
                resetPreviousViewByTrigger = false;
                return;
            }
            else
            {
                if(interactingViewComponents != null)
                {
                    for (int i = 0; i < interactingViewComponents.Length; ++i)
                    {
                        interactingViewComponents[i].ShowIdle();
                    }
                    interactingViewComponents = null;
                }
                else if (interactingViewComponent != null)
                {
                    interactingViewComponent.ShowIdle();
                }
            }
            interactingViewComponent = null;
            isInteracting = false;
            // Restarting the full timeout after a drag gives the user time before the handles
            // hide.
            idleTimer = timeoutToIdle;
        }
        /// <summary>
        /// The previously interacting view or group is returned to idle first, then the new view or
        /// every view in the new group is shown as interacting. Finally the algorithm model
        /// receives the target, the axis and the current mode before StartInteraction is called
        /// with the triggering hand.
        /// </summary>
        private void OnTriggerInterfaceCallback(InteractionViewComponent viewComponent, GeneralInteractionAxis interactionAxis, Hand hand, InputInfo info, InteractionViewComponent[] allViewComponents)
        {
            if (allViewComponents != null)
            {
                if (interactingViewComponents != null)
                {
                    resetPreviousViewByTrigger = true;
                    for (int i = 0; i < interactingViewComponents.Length; ++i)
                    {
                        interactingViewComponents[i].ShowIdle();
                    }
                }
            }
            else
            {
                if (interactingViewComponent != null)
                {
                    // reset the previous view component.
                    resetPreviousViewByTrigger = true;
                    interactingViewComponent.ShowIdle();
                }
            }

            // set the current view component.
            interactingViewComponent = viewComponent;

            // A group trigger replaces the stored group, while interactingViewComponent always
            // holds the single component that fired.
            if (allViewComponents != null)
            {
                interactingViewComponents = allViewComponents;
                for (int i = 0; i < interactingViewComponents.Length; ++i)
                {
                    interactingViewComponents[i].ShowInteracting();
                }
            }
            else
            {
                interactingViewComponent.ShowInteracting();
            }

            interactionModel.SetInteractionGameObject(targetObject, isOriginalModel, scaleFactor);
            interactionModel.SetInteractionAxis(interactionAxis);
            interactionModel.SetMode(interactionMode);
            interactionModel.StartInteraction(hand, info);
        }

        private void OnHoverEnterCallback(InteractionViewComponent viewComponent, Hand hand, InputInfo info, InteractionViewComponent[] allViewComponents)
        {
            // Hovers are ignored during a drag so highlights do not disturb the interacting view.
            if(interactingViewComponent != null)
            {
                return;
            }
            // A short 0.05 pulse on the hovering hand's controller, skipped when that controller
            // has no manager.
            HapticPulse(GetControlOfHand(hand, info));
            if (allViewComponents != null)
            {
                for (int i = 0; i < allViewComponents.Length; ++i)
                {
                    allViewComponents[i].ShowHover();
                }
            }
            else
            {
                viewComponent.ShowHover();
            }
            idleTimer = timeoutToIdle;
        }

        private void OnHoverExitCallback(InteractionViewComponent viewComponent, Hand hand, InputInfo info, InteractionViewComponent[] allViewComponents)
        {
            // Only the single stored component is protected here; leaving it mid-drag keeps its
            // interacting look.
            if (interactingViewComponent != null && viewComponent == interactingViewComponent)
            {
                return;
            }
            if (allViewComponents != null)
            {
                for (int i = 0; i < allViewComponents.Length; ++i)
                {
                    allViewComponents[i].ShowIdle();
                }
            }
            else
            {
                viewComponent.ShowIdle();
            }
        }

        private void OnHoverStayCallback(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            idleTimer = timeoutToIdle;
        }

        /// <summary>
        /// Hovering the idle view re-runs SetMode with the current mode, which hides the idle view
        /// and brings back the handles.
        /// </summary>
        private void OnHoverIdleStay(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            idleTimer = timeoutToIdle;
            SetMode(interactionMode);
        }
        private void OnHoverIdleEnter(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
            idleTimer = timeoutToIdle;
            SetMode(interactionMode);
        }

        private void OnHoverIdleExit(InteractionViewComponent viewComponent, Hand hand, InputInfo info)
        {
        }

        private ControllerInfo GetControlOfHand(Hand hand, InputInfo info)
        {
            // Any hand value other than LEFT is treated as the right hand.
            if (hand == Hand.LEFT)
            {
                return info.LeftControl;
            }
            return info.RightControl;
        }

        private void HapticPulse(ControllerInfo controllerInfo)
        {
            if (controllerInfo.controlManager != null)
            {
                controllerInfo.controlManager.HapticPulse(0.05f);
            }
            
        }

        /// <summary>
        /// All four views are disabled first, so exactly one handle view ends up enabled for Move,
        /// Scale or Rotate, and none for any other mode. The timer is restarted so the new view
        /// stays for a full timeout.
        /// </summary>
        public void SetMode(GeneralInteractionMode mode)
        {
            interactionMode = mode;
            moveView.Disable();
            rotateView.Disable();
            scaleView.Disable();
            idleView.Disable();
            idleTimer = timeoutToIdle;
            switch (mode)
            {
                case GeneralInteractionMode.Move:
                    moveView.Enable();
                    break;
                case GeneralInteractionMode.Scale:
                    scaleView.Enable();
                    break;
                case GeneralInteractionMode.Rotate:
                    rotateView.Enable();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resuming also restarts the full timeout, so handles never vanish right after unlocking.
        /// </summary>
        public void UnlockIdleTimer()
        {
            idleTimerOnOff = true;
            idleTimer = timeoutToIdle;
        }

        /// <summary>
        /// Besides pausing the countdown, this restores the handle view in case the idle view was
        /// showing.
        /// </summary>
        public void LockIdleTimer()
        {
            idleTimerOnOff = false;
            SetMode(interactionMode);
        }
    }
}
