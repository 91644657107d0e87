/*
 * Lets a hand-tracked user pinch side-bar buttons or registered status-bar widgets to drag a
 * target UI transform. The status bar moves the target and either side bar turns it about its Y
 * axis. Each frame Update copies the target's pose onto this object; while a drag runs it builds
 * the new pose from the hand's offset since the drag began, then watches the dragging hand's pinch
 * so that a fresh pinch ends the drag. StartDragging and StopDragging share the drag-state fields
 * and announce start and end on the EventBus and through two optional callbacks. Handlers for
 * hand-tracking detection, tutorial-card settings and teleporting keep button visibility and the
 * drag baseline consistent.
 */
using BRARIBEX.UnityPlugin.Vive;
using CommonComponent;
using CommonComponent.HandTracking;
using CommonComponent.Events.HandTracking;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using VRMeeting.Menu.InteractionMenu;
using System.Collections;
using System.Collections.Generic;
using VRMeeting.Events.PDS;
using ViveHandTracking;
using VRMeeting.ModeMgr;
using VRMeeting.Events;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.UI;
namespace VRMeeting.PDS.UI
{
    public class PDSStackUiHandTrackingController : MonoBehaviour
    {
        public enum DragMode
        {
            Idle,
            Move,
            Rotate,
        }
        private const string TAG = "PDSStackUiHandTrackingController";
        [SerializeField]
        private Transform targetTransform;
        [SerializeField]
        private Hand draggingHand;
        [SerializeField]
        private InteractButton leftBarButton;
        [SerializeField]
        private InteractButton rightBarButton;
        /// <summary>
        /// The hand's ray object, set at drag start and read each frame as the current hand
        /// position; the four fields below are the baseline captured with it.
        /// </summary>
        private GameObject dragginHandObj;
        private Vector3 startDragPos;
        private Vector3 startDragRightDir;
        private float startRotateAngle;
        private Vector3 startDragTargetPos;
        [SerializeField]
        private float rotateSpeed = 360f;
        [SerializeField]
        private float moveSpeed = 0.05f;
        private RaycastHit raycastHit;
        [SerializeField]
        private List<Collider> statusBarColliderList = new List<Collider>();
        [SerializeField]
        private bool isEnable = true;
        [SerializeField]
        private bool isDetectedHandTracking = false;
        /// <summary>
        /// Frame in which the last drag began, so the pinch that started it is not read as a new
        /// pinch that ends it.
        /// </summary>
        private int startDragFrame = 0;

        [SerializeField]
        private string tutorialCardId;
        /// <summary>
        /// True while the first-time tutorial card is showing; the left bar stays hidden and its
        /// collider off while this holds.
        /// </summary>
        private bool isLeftTutorialCardShow = false;
        /// <summary>
        /// Pinch state from the previous dragging frame, used to detect the rising edge of a pinch;
        /// it is refreshed only while a drag runs.
        /// </summary>
        private bool lastIsPinching = false;
        [SerializeField]
        private bool isTeleporting = false;
        /// <summary>
        /// Checked only by the bar and status-bar press handlers; isEnable is a separate gate
        /// applied in StartDragging.
        /// </summary>
        private bool allowDrag = true;
        [SerializeField]
        private DragMode dragMode = DragMode.Idle;
        public bool IsDragging => dragMode != DragMode.Idle;
        public bool AllowDrag
        {
            get
            {
                Debug.Log($"[PDSStackUiHandTrackingController] return allowDrag : {allowDrag}");
                return allowDrag;
            }
            set
            {
                allowDrag = value;
                Debug.Log($"[PDSStackUiHandTrackingController] set allowDrag : {allowDrag}");
            }
        }
        /// <summary>
        /// One delegate of each kind is held; adding a callback replaces the previous one, and
        /// Remove sets the field to null.
        /// </summary>
        CallbackDefs.ObjDelegate startDraggingCb;
        CallbackDefs.ObjDelegate endDraggingCb;
        void Start()
        {
            // Detection is read once here; later changes arrive through DetectedHandTrackingEvent.
            isDetectedHandTracking = HandTrackingSystem.instance.IsDetectedHandTracking;
            UpdateState();
        }

        void OnEnable()
        {
            // Subscriptions mirror the unsubscriptions in OnDisable, so a disabled component
            // receives none of these events.
            EventBus.StartListeningEvent<DetectedHandTrackingEvent>(OnHandTrackingDetectedChanged);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StartListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
        }
        private void OnDisable()
        {
            EventBus.StopListeningEvent<DetectedHandTrackingEvent>(OnHandTrackingDetectedChanged);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleporting);
            EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
        }

        // Update is called once per frame
        void Update()
        {
            // With hand tracking absent or the controller disabled, this object stops following
            // the target and no drag is advanced.
            if (!isEnable || !isDetectedHandTracking)
            {
                return;
            }
            // Keeps this object's pose matched to the target so the bar buttons stay attached to
            // the panel.
            transform.position = targetTransform.position;
            transform.localScale = targetTransform.localScale;
            transform.rotation = targetTransform.rotation;
            // While teleporting, the target is parented to the hand, so the offset math is paused
            // until DelayToStartDrag rebases it.
            if (dragMode == DragMode.Idle || isTeleporting)
            {
                return;
            }

            // The offset is measured from the drag's start, not from the last frame, so every
            // frame recomputes from the same baseline.
            Vector3 handMove = dragginHandObj.transform.position - startDragPos;

            switch (dragMode)
            {
                case DragMode.Move:
                    Vector3 targetPos = startDragTargetPos + handMove;
                    Vector3 currentPos = targetTransform.position;
                    // MoveTowards limits each step to moveSpeed units per frame: with a target 0.2
                    // away and moveSpeed 0.05, the panel catches up in 4 frames.
                    targetTransform.position = Vector3.MoveTowards(currentPos, targetPos, moveSpeed);
                    break;
                case DragMode.Rotate:
                    // Only hand motion along the head's right vector at drag start turns the
                    // panel; forward or vertical motion adds nothing.
                    float dotValue = Vector3.Dot(handMove, startDragRightDir);
                    float newAngle = startRotateAngle + rotateSpeed * dotValue * -1; // only rotate Y
                    // With rotateSpeed 360 a 0.1 m move to the right gives start minus 36 degrees;
                    // the clamp keeps the result within one rotateSpeed of the start, reached at 1
                    // m.
                    newAngle = Mathf.Clamp(newAngle, startRotateAngle - rotateSpeed, startRotateAngle + rotateSpeed);
                    Vector3 euler = targetTransform.localEulerAngles;
                    targetTransform.localEulerAngles = new Vector3(euler.x, newAngle, euler.z);
                    break;
            }
            // Runs only while a drag is active, after the pose update for this frame.
            UpdatePinchState();
        }
        public void Initialize(Transform targetTransform, bool isCurvedUI, string tutorialCardId)
        {
            this.targetTransform = targetTransform;
            this.tutorialCardId = tutorialCardId;
           
            // Curved panels place the bars further out and back: x at ±30 and z at -60, against
            // ±15 and -20 for flat ones.
            float leftX = isCurvedUI ? 30 : 15;
            float backZ = isCurvedUI ? 60 : 20;
            leftBarButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-leftX, 0f, -backZ);
            rightBarButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(leftX, 0f, -backZ);
            // With no tutorial id the left bar's state is left to UpdateState.
            if (!string.IsNullOrEmpty(tutorialCardId))
            {
                isLeftTutorialCardShow = PDSSettingsUtils.GetFirstTimeTutorialCardEnable(tutorialCardId);
                bool leftButtonActive = isEnable && isDetectedHandTracking && !isLeftTutorialCardShow;
                leftBarButton.SetColliderEnable(leftButtonActive);
                leftBarButton.gameObject.SetActive(leftButtonActive);
            }
        }
        public void AddStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            startDraggingCb = inCb;
        }

        public void AddEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            endDraggingCb = inCb;
        }

        public void RemoveStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            startDraggingCb = null;
        }

        public void RemoveEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            endDraggingCb = null;
        }

        public void SetupDraggerWidget(IVRWidget[] draggerWidgets)
        {
            // Each widget needs both a Collider and a HoverInteractable; those lacking either are
            // skipped.
            foreach (var m_widget in draggerWidgets)
            {
                Collider m_widgetCollider = m_widget.GetComponent<Collider>();
                HoverInteractable m_widgetIn = m_widget.GetComponent<HoverInteractable>();
                if (m_widgetCollider == null || m_widgetIn == null)
                {
                    continue;
                }
                // Skipping known colliders keeps listeners from being added twice when this is
                // called again with the same widgets.
                if (statusBarColliderList.Contains(m_widgetCollider))
                {
                    continue;
                }
                statusBarColliderList.Add(m_widgetCollider);
                HandTrackingInteractable handTrackingIn = m_widget.GetComponent<HandTrackingInteractable>();
                // A HandTrackingInteractable, when present, takes the press events in place of the
                // HoverInteractable.
                if (handTrackingIn == null)
                {
                    m_widgetIn.buttonPressDownEvents.AddListener(OnStateBarPressDown);
                    m_widgetIn.buttonPressUpEvents.AddListener(OnStateBarPressUp);
                }
                else
                {
                    handTrackingIn.buttonPressDownEvents.AddListener(OnStateBarPressDown);
                    handTrackingIn.buttonPressUpEvents.AddListener(OnStateBarPressUp);
                }
            }
        }

        public void ForceStopDragging()
        {
            Debug.Log("[PDSStackUiHandTrackingController::ForceStopDragging]");
            // Passing the stored hand satisfies StopDragging's hand check; when no drag is active
            // nothing happens.
            StopDragging(draggingHand);
        }
        /// <summary>
        /// Returns the hit captured by the last StartDragging call that passed its guards, or one
        /// with distance 0 if that call found no hit.
        /// </summary>
        public RaycastHit GetRayCastHit()
        {
            return raycastHit;
        }

        private void OnHandTrackingDetectedChanged(DetectedHandTrackingEvent theEvent)
        {
            Debug.Log($"[{TAG}::OnHandTrackingDetectedChanged] isDetectedHandTracking:{theEvent.isDetected}");
            isDetectedHandTracking = theEvent.isDetected;
            UpdateState();
        }
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            // Reacts only to the first-time tutorial card setting whose new value equals this
            // controller's card id.
            if (inEvent.settingItemId != SettingsItemId.FirstTimeTutorialCard || (string)inEvent.newSettingValue != tutorialCardId)
            {
                return;
            }
            isLeftTutorialCardShow = PDSSettingsUtils.GetFirstTimeTutorialCardEnable(tutorialCardId);
            Debug.Log($"[{TAG}::OnPDSSettingsChangedEvent] tutorialCardId: {tutorialCardId} isLeftTutorialCardShow:{isLeftTutorialCardShow}");
            if (leftBarButton != null)
            {
                bool leftButtonActive = isEnable && isDetectedHandTracking && !isLeftTutorialCardShow;
                leftBarButton.SetColliderEnable(leftButtonActive);
                leftBarButton.gameObject.SetActive(leftButtonActive);
            }
        }
        private void OnStartTeleporting(StartTeleportingEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnStartTeleporting] dragMode: {dragMode} draggingHand: {draggingHand}");
            // A teleport with no drag active leaves the target where it is.
            if (dragMode == DragMode.Idle)
            {
                return;
            }
            isTeleporting = true;
            // Parenting carries the target along with the hand through the teleport; Update stops
            // driving it while isTeleporting is set.
            targetTransform.SetParent(dragginHandObj.transform);
        }

        private void OnStopTeleporting(StopTeleportingEvent eventArg)
        {
            Debug.Log($"[{TAG}::OnStopTeleporting] dragMode: {dragMode} draggingHand: {draggingHand}");
            // A drag that ended during the teleport still leaves the target parented, so it is
            // released here at once.
            if (dragMode == DragMode.Idle)
            {
                if (isTeleporting)
                {
                    targetTransform.SetParent(null);
                    isTeleporting = false;
                }
                return;
            }
            // With a drag still running, the release and rebase wait one frame in
            // DelayToStartDrag.
            StartCoroutine(DelayToStartDrag());
        }

        private IEnumerator DelayToStartDrag()
        {
            // Waiting a frame lets the hand object reach its post-teleport position before the new
            // baseline is read.
            yield return null;
            targetTransform.SetParent(null);
            // Rebasing every start value sets the hand offset back to zero, so the panel does not
            // jump by the teleport distance.
            startDragPos = dragginHandObj.transform.position;
            startDragRightDir = VRSystem.instance.HmdManager.CameraHeadObj.transform.right;
            startRotateAngle = targetTransform.localEulerAngles.y;
            startDragTargetPos = targetTransform.position;
            isTeleporting = false;
        }

        public void OnRightBarPressDown(Hand inHand, InputInfo inInfo)
        {
            Debug.Log($"[{TAG}::OnRightBarPressDown] inHand:{inHand}");
            if (allowDrag)
            {
                // Both side bars start a Rotate drag; only the status bar starts a Move drag.
                StartDragging(DragMode.Rotate, inHand, inInfo);
            }
            else
            {
                Debug.Log($"[{TAG}::OnRightBarPressDown] allowDrag:{allowDrag}");
            }
        }
        /// <summary>
        /// Press-up does nothing; a drag ends on a later pinch, ForceStopDragging or
        /// SetEnable(false).
        /// </summary>
        public void OnRightBarPressUp(Hand inHand, InputInfo inInfo)
        {
        }
        public void OnLeftBarPressDown(Hand inHand, InputInfo inInfo)
        {
            Debug.Log($"[{TAG}::OnLeftBarPressDown] inHand:{inHand}");
            if (allowDrag)
            {
                StartDragging(DragMode.Rotate, inHand, inInfo);
            }
            else
            {
                Debug.Log($"[{TAG}::OnLeftBarPressDown] allowDrag:{allowDrag}");
            }
        }
        public void OnLeftBarPressUp(Hand inHand, InputInfo inInfo)
        {
        }

        /// <summary>
        /// Wired to status-bar widgets by SetupDraggerWidget.
        /// </summary>
        public void OnStateBarPressDown(Hand inHand, InputInfo inInfo)
        {
            Debug.Log($"[{TAG}::OnStateBarPressDown] inHand:{inHand}");
            if (allowDrag)
            {
                StartDragging(DragMode.Move, inHand, inInfo);
            }
            else
            {
                Debug.Log($"[{TAG}::OnStateBarPressDown] allowDrag:{allowDrag}");
            }
        }
        public void OnStateBarPressUp(Hand inHand, InputInfo inInfo)
        {
        }
        private void StartDragging(DragMode inDragMode, Hand inHand, InputInfo inInfo)
        {
            // Starts only when enabled, idle and not teleporting, and only for a hand driven by
            // hand tracking rather than a controller.
            if (!isEnable || dragMode != DragMode.Idle || isTeleporting || !CheckIsHandTrackingPinch(inHand, inInfo))
            {
                return;
            }
            // Reads the raycast of the hand that pressed, and a drag needs that hit.
            ControllerInfo controlInfo = inHand == Hand.RIGHT ? inInfo.RightControl : inInfo.LeftControl;
            if (controlInfo.raycastHit.HasValue)
            {
                raycastHit = controlInfo.raycastHit.Value;
            }
            else
            {
                // With no hit, the stored hit's distance is set to 0 and no drag begins.
                raycastHit.distance = 0;
                Debug.LogError("[PDSStackUiHandTrackingController::StartDragging] No raycast hit information!!");
                return;
            }
            Debug.Log($"[{TAG}::StartDragging] inHand:{inHand} dragMode:{inDragMode}");
            dragMode = inDragMode;
            // Recorded so OnPinchDown skips the pinch seen in this same frame.
            startDragFrame = Time.frameCount;
            draggingHand = inHand;
            dragginHandObj = GetHandObj(inHand, inInfo);
            startDragPos = dragginHandObj.transform.position;
            startDragRightDir = VRSystem.instance.HmdManager.CameraHeadObj.transform.right;
            startRotateAngle = targetTransform.localEulerAngles.y;
            startDragTargetPos = targetTransform.position;

            // Colliders are turned off one frame later, keeping them from taking further presses
            // while the drag runs.
            StartCoroutine(DelaySetColliderEnable(false));
            EventBus.TriggerEvent(new PDSStartDragUiEvent(inHand));
            EventBus.TriggerEvent(new DraggableUiPressedEvent(targetTransform.gameObject));
            EventBus.TriggerEvent(new UiStartDragEvent(targetTransform.gameObject, inHand));
            startDraggingCb?.Invoke(inHand);
        }
        private void StopDragging(Hand inHand)
        {
            // Only the hand that started the drag can stop it, and only while a drag is active.
            if (dragMode != DragMode.Idle && inHand == draggingHand)
            {
                Debug.Log($"[{TAG}::StopDragging] inHand:{inHand}");
                dragMode = DragMode.Idle;
                // While enabled, colliders come back after one frame, as they went off; when
                // disabled, the status-bar colliders are turned on at once and the bar buttons are
                // left to UpdateState.
                if (isEnable)
                {
                    StartCoroutine(DelaySetColliderEnable(true));
                }
                else
                {
                    foreach (Collider c in statusBarColliderList)
                    {
                        c.enabled = true;
                    }
                }
                EventBus.TriggerEvent(new PDSEndDragUiEvent(inHand));
                EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, inHand));
                endDraggingCb?.Invoke(inHand);
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the value passed in decides every
        /// collider here.
        /// </summary>
        private IEnumerator DelaySetColliderEnable(bool isEnable)
        {
            yield return null;
            if (leftBarButton != null)
            {
                // The left bar's collider stays off while the tutorial card is showing, even when
                // re-enabling.
                bool enableCollider = isEnable && !isLeftTutorialCardShow;
                leftBarButton.SetColliderEnable(enableCollider);
            }
            if (rightBarButton != null)
            {
                rightBarButton.SetColliderEnable(isEnable);
            }
            foreach (Collider c in statusBarColliderList)
            {
                c.enabled = isEnable;
            }
        }
        public void SetEnable(bool isEnable)
        {
            Debug.Log($"[{TAG}::SetEnable] isEnable:{isEnable}");
            this.isEnable = isEnable;

            UpdateState();

            // Disabling also ends any drag held by the stored hand, firing the usual end events
            // and callback.
            if (!isEnable)
            {
                StopDragging(draggingHand);
            }

        }
        private void UpdateState()
        {
            // Both the enable flag and hand-tracking detection are needed to show the bars; the
            // left bar also needs the tutorial card hidden.
            bool enable = isEnable && isDetectedHandTracking;
            Debug.Log($"[{TAG}::UpdateState] isEnable:{isEnable} isDetectedHandTracking:{isDetectedHandTracking}");
            if (leftBarButton != null)
            {
                bool leftButtonActive = enable && !isLeftTutorialCardShow;
                leftBarButton.SetColliderEnable(leftButtonActive);
                leftBarButton.gameObject.SetActive(leftButtonActive);

            }
            if (rightBarButton != null)
            {
                rightBarButton.SetColliderEnable(enable);
                rightBarButton.gameObject.SetActive(enable);
            }
        }
        private void UpdatePinchState()
        {
            // A null gesture result for the hand counts as not pinching.
            GestureResult handState = draggingHand == Hand.LEFT ? GestureProvider.LeftHand : GestureProvider.RightHand;
            bool isPinching = handState != null && handState.pinch.isPinching;
            if (isPinching)
            {
                if (!lastIsPinching) // on pinch
                {
                    OnPinchDown(draggingHand);
                }
                else  // on pinching
                {
                    OnPinch(draggingHand);
                }
            }
            else // on release
            {
                if (lastIsPinching)
                {
                    OnPinchUp(draggingHand);
                }
            }
            lastIsPinching = isPinching;
        }
        private void OnPinchDown(Hand handId)
        {
            Debug.Log($"[{TAG}::OnPinchDown] inHand:{handId}");
            // The pinch that triggered StartDragging can be seen in the same frame; skipping it
            // keeps the drag from ending at once.
            if (startDragFrame == Time.frameCount)
            {
                Debug.Log($"[{TAG}::OnPinchDown] Skip it in the same frame {startDragFrame}");
                return;
            }
            StopDragging(handId);
        }
        private void OnPinch(Hand handId)
        {

        }
        private void OnPinchUp(Hand handId)
        {

        }
        /// <summary>
        /// A hand counts as hand-tracked when it has a hand manager and no controller manager.
        /// </summary>
        private bool CheckIsHandTrackingPinch(Hand inHand, InputInfo inInfo)
        {
            if (Hand.RIGHT == inHand)
            {
                if (null == inInfo.RightControl.controlManager && null != inInfo.RightControl.handManager)
                {
                    return true;
                }
            }
            else
            {
                if (null == inInfo.LeftControl.controlManager && null != inInfo.LeftControl.handManager)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Assumes the hand manager is present, which CheckIsHandTrackingPinch has confirmed before
        /// StartDragging calls this.
        /// </summary>
        private GameObject GetHandObj(Hand inHand, InputInfo inInfo)
        {
            if (inHand == Hand.RIGHT)
                return inInfo.RightControl.handManager.HandRayObj;
            else
                return inInfo.LeftControl.handManager.HandRayObj;
        }

    }
}
