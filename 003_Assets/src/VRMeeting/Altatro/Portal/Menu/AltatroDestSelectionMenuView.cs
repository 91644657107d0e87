/*
 * Lays out a set of destination buttons along an ellipse around a pivot and lets one VR controller
 * at a time drag them along that arc. A press on the selection ring records where the controller
 * ray meets a plane, and each Update turns the ray's sideways movement on that plane into a change
 * of the shared scroll angle, clamps it, and repositions, fades and shows or hides every button.
 * Releasing after a real drag starts a coroutine that keeps scrolling with falling speed, then a
 * DOTween tween snaps the angle to the nearest precomputed step. Event-bus messages supply hover
 * state for title display and a flag that freezes distance-based transparency while the portal
 * ring is grabbed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using VRMeeting.Altatro.Util;
using VRMeeting.Altatro.Events;
using CommonComponent;

using Random = UnityEngine.Random;
using VRMeeting.Altatro.UI;

namespace VRMeeting.Altatro.Portal.Menu
{
    /// <summary>
    /// Owns the scroll angle for the destination ring; the buttons only receive positions,
    /// transparency and title visibility from it, and get a back-reference to this view in Awake.
    /// </summary>
    public class AltatroDestSelectionMenuView : MonoBehaviour
    {
        [SerializeField]
        private Transform centerPivot;
        [SerializeField]
        private AltatroDestSelectionSingleBtn[] destButtons;
        [SerializeField]
        private TextMeshProUGUI previewTitleText;
        /// <summary>
        /// Current scroll offset in radians, kept between endRadOnEllipse and startRadOnEllipse;
        /// the inspector value is replaced by startRadOnEllipse when Awake calls CalcEachStepRad.
        /// </summary>
        [SerializeField]
        private float scrollRadOnEllipse;
        [SerializeField]
        private Transform planePivot;
        [SerializeField]
        private AltatroDestSelectionMenuUserDisChecker hmdDisChecker;
        [SerializeField]
        private GameObject snapSfxCollider;
        [SerializeField]
        private AltatroDestSelectionMenuUserFaceChecker userFaceToPortalChecker;
        [SerializeField]
        private AltatroDestSelectionMenuEllipseRailHoverDetector hoverRailDetector;
        [SerializeField]
        private Collider destMenuRingCollider;
        [SerializeField]
        private AltatroPortalCloseBehaviorHelper portalCloseBevHelper;
        [SerializeField]
        private AltatroPortalRingHoverBehaviorHelper portalRingHoverHelper;

        public Transform CenterPivot { get { return centerPivot; } }
        public AltatroDestSelectionSingleBtn[] DestButtons { get { return destButtons; } }
        public float ScrollRadOnEllipse { get { return scrollRadOnEllipse; } }
        public float StartRadOnEllipse { get { return startRadOnEllipse; } }
        public float EndRadOnEllipse { get { return endRadOnEllipse; } }

        private AltatroPortalTransitionHelper parentPortal;

        private AltatroEllipseCalculator ellipseCalc;

        /// <summary>
        /// The visible arc on the ellipse runs from this angle up to activeBtnsEndRadOnEllipse;
        /// both are radians in the ellipse's local frame.
        /// </summary>
        private readonly float activeBtnsStartRadOnEllipse = -2.9670599f;
        private readonly float activeBtnsEndRadOnEllipse = -(180f - 170f) * Mathf.Deg2Rad;
        /// <summary>
        /// The arc between the two active angles is split into destBallsInFront - 1 equal gaps, so
        /// this many buttons fit between its ends at one time.
        /// </summary>
        private readonly int destBallsInFront = 4;
        private readonly float ellipseLongRadius = 0.65f;
        private readonly float ellipseShortRadius = 0.4f;

        /// <summary>
        /// Scroll limits: scrolling lowers the angle from this start value toward endRadOnEllipse,
        /// and CalcEachStepRad relies on start being the larger one.
        /// </summary>
        private float startRadOnEllipse = 0.3739991f;
        private float endRadOnEllipse = -2.418528f;
        private float playHighSpeedScrollSfxThreshold = 0.5f;
        private AltatroDestSelectionSingleBtn currectSelectedBtn;

        /// <summary>
        /// Scroll angle at the moment the current drag began or the last snap finished; drag
        /// offsets are added to this value, not to the live angle.
        /// </summary>
        private float lastReleaseDragScrollRadOnEllipse;
        private bool playedStartToScrollSfx = false;
        private bool playedScrollToHighSpeedSfx = false;

        /// <summary>
        /// Snap targets in radians, built once in Awake; FindNearestSnap picks from these.
        /// </summary>
        private float[] stepRads;

        private float lastScrollRadOnEllipse;
        /// <summary>
        /// Radians per second, positive when the angle is falling; the value is clamped to
        /// scrollSpeedMin..scrollSpeedMax and seeds the coast after release.
        /// </summary>
        private float scrollSpeed;
        private float lastScrollSpeed;
        private const float scrollSpeedMax = 30f;
        private const float scrollSpeedMin = -30f;

        // drag on screen
        private bool isStartedToScroll;
        private bool isRightHandPressed;
        private bool isLeftHandPressed;
        private Vector3 pressedHandPosition;
        private Vector3 pressedHandDir;
        private Vector3 startPressToDragPoint = Vector3.zero;
        /// <summary>
        /// Minimum change of scroll angle, in radians, that counts as a drag rather than a click,
        /// used both to start scrolling and to decide on release whether to coast.
        /// </summary>
        private const float pressUpAndDownThreshold = 0.08f;
        private bool isLastPressUpScroll;
        private bool isRightHandHoverStay;
        private bool isLeftHandHoverStay;

        // slow down on screen
        private Coroutine decaySpeedAndScrollingCoroutine;
        /// <summary>
        /// Working speed and deceleration of the coast coroutine; both are reset from the constants
        /// below each time it starts.
        /// </summary>
        private float slowDownScrollingSpeed = 1f;
        private float slowDownScrollingDeceleration = 0.1f;
        private const float slowDownScrollingInitSpeed = 1f;
        private const float slowDownScrollingInitDeceleration = 0.5f;
        /// <summary>
        /// Scales how much of the release speed is added to the starting coast speed; see
        /// DecaySpeedAndScrolling.
        /// </summary>
        private const float scrollSpeedInfFactor = 2f;

        private float smoothSnapPeriod = 0.5f;
        private Tweener smoothSnapTweener;
        private bool isPortalClosing;

        public bool IsRightHandPressed { get { return isRightHandPressed; } }
        public bool IsLeftHandPressed { get { return isLeftHandPressed; } }
        public bool IsLastPressUpScroll { get { return isLastPressUpScroll; } }

        /// <summary>
        /// Wires the buttons to this view, builds the snap steps, then places the snap sound
        /// collider; the order matters because CalcEachStepRad resets scrollRadOnEllipse, which the
        /// collider placement reads.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[AltatroDestSelectionMenuView][Awake]");
            if (null != destButtons)
            {
                for (int i = 0; i < destButtons.Length; i++)
                {
                    if (null != destButtons[i])
                    {
                        destButtons[i].SetupMenuView(this);
                    }
                }
            }
            // Gap between neighbouring button slots: (-0.1745 - (-2.9671)) / 3 is about 0.9308
            // rad, the same gap ShowDestBallsInEllipseLayout uses.
            float procRad = (activeBtnsEndRadOnEllipse - activeBtnsStartRadOnEllipse) / (destBallsInFront - 1);
            CalcEachStepRad(procRad);

            // DOTween must be initialised before DecaySpeedAndScrolling creates its snap tween.
            DOTween.Init();
            hmdDisChecker.SetTargetTransform(centerPivot);
            PutSnapSfxColliderToFirstStepRad();

            // Makes the first drag start from the clamped start angle.
            lastReleaseDragScrollRadOnEllipse = startRadOnEllipse;
        }
       
        /// <summary>
        /// Builds one snap angle per button: all but the last step down from startRadOnEllipse by
        /// inStepRad each, and the last is endRadOnEllipse itself. With four buttons this gives
        /// 0.374, -0.557, -1.488, -2.419, where the computed fourth value would equal
        /// endRadOnEllipse anyway; with more buttons the last gap is not inStepRad. With an empty
        /// array the list holds only endRadOnEllipse.
        /// </summary>
        private void CalcEachStepRad(float inStepRad)
        {
            List<float> tempLs = new List<float>();
            tempLs.Clear();
            for (int i = 0; i < destButtons.Length - 1; i++)
            {
                // Steps go downward when start is above end, which is the case with the initial
                // field values.
                if (startRadOnEllipse > endRadOnEllipse)
                {
                    tempLs.Add(startRadOnEllipse - inStepRad * i);
                }
                else
                {
                    tempLs.Add(startRadOnEllipse + inStepRad * i);
                }
            }
            tempLs.Add(endRadOnEllipse);
            stepRads = tempLs.ToArray();

            scrollRadOnEllipse = startRadOnEllipse;
        }

        /// <summary>
        /// Subscriptions are paired with the removals in OnDisable so a disabled view receives no
        /// hover or grab events.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<AltatroDestBtnHoverStayEvent>(OnAltatroDestBtnHoverStayEvent);
            EventBus.StartListeningEvent<AltatroDestBtnHoverExitEvent>(OnAltatroDestBtnHoverExitEvent);
            EventBus.StartListeningEvent<AltatroPortalStartGrabRingEvent>(OnAltatroPortalStartGrabRingEvent);
            EventBus.StartListeningEvent<AltatroPortalReleaseGrabRingEvent>(OnAltatroPortalReleaseGrabRingEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<AltatroDestBtnHoverStayEvent>(OnAltatroDestBtnHoverStayEvent);
            EventBus.StopListeningEvent<AltatroDestBtnHoverExitEvent>(OnAltatroDestBtnHoverExitEvent);
            EventBus.StopListeningEvent<AltatroPortalStartGrabRingEvent>(OnAltatroPortalStartGrabRingEvent);
            EventBus.StopListeningEvent<AltatroPortalReleaseGrabRingEvent>(OnAltatroPortalReleaseGrabRingEvent);
        }

        /// <summary>
        /// Places every button each frame. Button i sits at activeBtnsStartRadOnEllipse +
        /// scrollRadOnEllipse + i times the gap; for example at scroll 0.374, button 0 is at
        /// -2.593, button 2 at -0.731, and button 3 at 0.199, outside the window and therefore
        /// hidden.
        /// </summary>
        private void ShowDestBallsInEllipseLayout()
        {
            if (ellipseCalc == null)
            {
                ellipseCalc = new AltatroEllipseCalculator();
            }

            // the gap angle between Altatro DestButtons.
            float ballGapAngle = (activeBtnsEndRadOnEllipse - activeBtnsStartRadOnEllipse) / (destBallsInFront - 1);

            for (int i = 0; i < destButtons.Length; i++)
            {
                // origin angle offset with mobile scroll 
                float tempOffsetOnScrollRad = activeBtnsStartRadOnEllipse + scrollRadOnEllipse;
                float ballResultAngle = tempOffsetOnScrollRad + ballGapAngle * i;

                // Visible window is the active arc widened by 10 degrees on each side, about
                // -3.1416 to 0.0 rad; buttons outside it are deactivated.
                if (ballResultAngle >= activeBtnsStartRadOnEllipse - 10f * Mathf.Deg2Rad
                    && ballResultAngle <= activeBtnsEndRadOnEllipse + 10f * Mathf.Deg2Rad)
                {
                    bool tempGoingFromHideToShow = false;
                    bool tempIsNearBlackHole = false;
                    if (!destButtons[i].gameObject.activeSelf)
                    {
                        destButtons[i].gameObject.SetActive(true);
                        tempGoingFromHideToShow = true;
                    }
                    // Within 15 degrees of either end of the active arc a button and its title
                    // fade, giving the look of entering or leaving at the arc's ends.
                    if (ballResultAngle >= activeBtnsStartRadOnEllipse - 15f * Mathf.Deg2Rad && ballResultAngle <= activeBtnsStartRadOnEllipse + 15f * Mathf.Deg2Rad || ballResultAngle <= activeBtnsEndRadOnEllipse + 15f * Mathf.Deg2Rad && ballResultAngle >= activeBtnsEndRadOnEllipse - 15f * Mathf.Deg2Rad)
                    {
                        destButtons[i].SetNearBlackHoleTransparent();
                        destButtons[i].SetNearBlackHoleTitleTransparent(true);
                        tempIsNearBlackHole = true;
                    }
                    else
                    {
                        destButtons[i].SetOpaque();
                        destButtons[i].SetNearBlackHoleTitleTransparent(false);
                    }
                    // Only a button that has just become active inside a fade zone triggers the
                    // come-out sound hook.
                    if (tempGoingFromHideToShow && tempIsNearBlackHole)
                    {
                        PlayBallComeOutFromBlackHoleSfx(destButtons[i].gameObject);
                    }
                }
                else
                {
                    if (destButtons[i].gameObject.activeSelf)
                    {
                        destButtons[i].gameObject.SetActive(false);
                    }
                }
                // Positions are computed for hidden buttons too. The 2D ellipse point maps to the
                // pivot's local XZ plane, is turned by the pivot's rotation, then offset by its
                // world position.
                Vector2 tempEllipsePoint = ellipseCalc.Calc(Vector2.zero, ellipseLongRadius, ellipseShortRadius, ballResultAngle);
                Vector3 tempLocalPointOnEllipse = new Vector3(tempEllipsePoint.x, 0f, tempEllipsePoint.y);
                Vector3 tempRotatedPointOnEllipse = RotatePointAroundPivot(tempLocalPointOnEllipse, Vector3.zero, centerPivot.rotation.eulerAngles);
                destButtons[i].transform.position = centerPivot.position + tempRotatedPointOnEllipse;
            }
        }

        /// <summary>
        /// Rotates inPoint about inPivot by Euler angles given in degrees, as Unity's
        /// Quaternion.Euler expects.
        /// </summary>
        public Vector3 RotatePointAroundPivot(Vector3 inPoint, Vector3 inPivot, Vector3 inAngles)
        {
            return Quaternion.Euler(inAngles) * (inPoint - inPivot) + inPivot;
        }

        /// <summary>
        /// Per frame: follow the pressing hand, handle its trigger release, convert the drag into
        /// scroll angle, then refresh transparency, layout and titles.
        /// </summary>
        private void Update()
        {
            if (isRightHandPressed)
            {
                pressedHandPosition = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                pressedHandDir = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;

                // On trigger release the current angle becomes the new drag baseline, a coast
                // starts only if the drag passed the threshold, and the colliders disabled on
                // press are re-enabled.
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    isRightHandPressed = false;
                    playedStartToScrollSfx = false;
                    playedScrollToHighSpeedSfx = false;
                    lastReleaseDragScrollRadOnEllipse = scrollRadOnEllipse;

                    // decay coroutine for scrolling
                    if (null != decaySpeedAndScrollingCoroutine)
                    {
                        StopCoroutine(decaySpeedAndScrollingCoroutine);
                        decaySpeedAndScrollingCoroutine = null;
                    }

                    if (isStartedToScroll)
                    {
                        decaySpeedAndScrollingCoroutine = StartCoroutine(DecaySpeedAndScrolling());
                    }

                    isStartedToScroll = false;

                    portalCloseBevHelper.SetCenterPortalPreviewColliderActive(true);
                    portalRingHoverHelper.SetPortalRingColliderActive(true);
                }
            }

            if (isLeftHandPressed)
            {
                pressedHandPosition = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                pressedHandDir = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;

                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                {
                    isLeftHandPressed = false;
                    playedStartToScrollSfx = false;
                    playedScrollToHighSpeedSfx = false;
                    lastReleaseDragScrollRadOnEllipse = scrollRadOnEllipse;

                    // decay coroutine for scrolling
                    if (null != decaySpeedAndScrollingCoroutine)
                    {
                        StopCoroutine(decaySpeedAndScrollingCoroutine);
                        decaySpeedAndScrollingCoroutine = null;
                    }

                    if (isStartedToScroll)
                    {
                        decaySpeedAndScrollingCoroutine = StartCoroutine(DecaySpeedAndScrolling());
                    }

                    isStartedToScroll = false;

                    portalCloseBevHelper.SetCenterPortalPreviewColliderActive(true);
                    portalRingHoverHelper.SetPortalRingColliderActive(true);
                }
            }

            // A drag is measured only while the hand ray hits the drag plane; frames where the ray
            // misses leave the scroll angle unchanged.
            if (isRightHandPressed || isLeftHandPressed)
            {
                Vector3 tempIntersectPoint = Vector3.zero;

                if (IsRayIntersectWithPlane(pressedHandPosition, pressedHandDir, planePivot.position, -planePivot.forward, out tempIntersectPoint))
                {
                    tempIntersectPoint = planePivot.InverseTransformPoint(tempIntersectPoint);
                    // Only sideways movement along the plane's local x axis drives scrolling;
                    // vertical movement is ignored.
                    float tempDownDragOffset = tempIntersectPoint.x - startPressToDragPoint.x;
                    // radial
                    float tempRadDragOffsetRatio = tempDownDragOffset / (ellipseLongRadius * 2f);
                    float tempResultDragRadDelta = (activeBtnsEndRadOnEllipse - activeBtnsStartRadOnEllipse) * tempRadDragOffsetRatio;
                    float futureScrollRad = lastReleaseDragScrollRadOnEllipse + tempResultDragRadDelta;

                    // Until the change first reaches pressUpAndDownThreshold the angle stays put,
                    // so small jitters during a click do not move the ring; once past it, the
                    // angle tracks the hand directly.
                    if (isStartedToScroll)
                    {
                        scrollRadOnEllipse = futureScrollRad;
                    }
                    else
                    {
                        if (Mathf.Abs(tempResultDragRadDelta) >= pressUpAndDownThreshold)
                        {
                            isStartedToScroll = true;
                            Debug.LogError("[AltatroDestSelectionMenuView][Update] isStartedToScroll : " + isStartedToScroll);
                        }
                    }

                    // Speed comes from the difference to the previous frame's clamped angle, so
                    // moving toward the end angle gives a positive speed.
                    scrollSpeed = (lastScrollRadOnEllipse - scrollRadOnEllipse) / Time.deltaTime;

                    if (scrollSpeed > scrollSpeedMax)
                    {
                        scrollSpeed = scrollSpeedMax;
                    }

                    if (scrollSpeed < scrollSpeedMin)
                    {
                        scrollSpeed = scrollSpeedMin;
                    }

                    // Clamping after the speed calculation keeps the angle inside the scroll
                    // limits.
                    if (scrollRadOnEllipse < endRadOnEllipse)
                    {
                        scrollRadOnEllipse = endRadOnEllipse;
                    }

                    if (scrollRadOnEllipse > startRadOnEllipse)
                    {
                        scrollRadOnEllipse = startRadOnEllipse;
                    }

                    lastScrollRadOnEllipse = scrollRadOnEllipse;

                    // These flags only record that the start and high-speed thresholds were
                    // crossed during this drag; they are cleared on release.
                    if (Mathf.Abs(tempDownDragOffset) > 0.06f && !playedStartToScrollSfx)
                    {
                        playedStartToScrollSfx = true;
                    }

                    if (Mathf.Abs(scrollSpeed) > playHighSpeedScrollSfxThreshold && !playedScrollToHighSpeedSfx)
                    {
                        playedScrollToHighSpeedSfx = true;
                    }
                }
            }

            SetDestBallsTransparencyByDistance();
            ShowDestBallsInEllipseLayout();
            // Titles show only while the user interacts (press, button hover or rail hover) and is
            // also facing the portal.
            if (isRightHandPressed || isLeftHandPressed || isRightHandHoverStay || isLeftHandHoverStay || (null != hoverRailDetector && hoverRailDetector.IsHoverRail))
            {
                if (userFaceToPortalChecker.IsUserFaceToPortal)
                {
                    ShowDestBtnsTitles(true);
                }
                else
                {
                    ShowDestBtnsTitles(false);
                }
            }
            else
            {
                ShowDestBtnsTitles(false);
            }
        }

        /// <summary>
        /// Starts a drag for one hand; a press from the other hand is rejected while one hand is
        /// already dragging.
        /// </summary>
        public void OnSelectionRingPress(Hand inHand, InputInfo inInfo)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isLeftHandPressed)
                {
                    Debug.LogError("[AltatroDestSelectionMenuView][OnSelectionRingPress] left hand is dragging, block right hand drag.");
                    return;
                }
                pressedHandPosition = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                pressedHandDir = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                isRightHandPressed = true;

                // stop coroutine if there's any
                if (null != decaySpeedAndScrollingCoroutine)
                {
                    StopCoroutine(decaySpeedAndScrollingCoroutine);
                    decaySpeedAndScrollingCoroutine = null;
                }

                if (null != smoothSnapTweener)
                {
                    smoothSnapTweener.Kill();
                    smoothSnapTweener = null;
                }

                // Portal preview and ring colliders are turned off during the drag so the ray does
                // not trigger them; the release path in Update turns them back on.
                portalCloseBevHelper.SetCenterPortalPreviewColliderActive(false);
                portalRingHoverHelper.SetPortalRingColliderActive(false);
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRightHandPressed)
                {
                    Debug.LogError("[AltatroDestSelectionMenuView][OnSelectionRingPress] right hand is dragging, block left hand drag.");
                    return;
                }
                pressedHandPosition = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                pressedHandDir = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                isLeftHandPressed = true;

                // stop coroutine if there's any
                if (null != decaySpeedAndScrollingCoroutine)
                {
                    StopCoroutine(decaySpeedAndScrollingCoroutine);
                    decaySpeedAndScrollingCoroutine = null;
                }

                if (null != smoothSnapTweener)
                {
                    smoothSnapTweener.Kill();
                    smoothSnapTweener = null;
                }

                portalCloseBevHelper.SetCenterPortalPreviewColliderActive(false);
                portalRingHoverHelper.SetPortalRingColliderActive(false);
            }

            // Records the drag baseline and the starting hit point in the plane's local space. If
            // the ray misses, the point stays at zero because IsRayIntersectWithPlane writes zero
            // on failure.
            if (isRightHandPressed || isLeftHandPressed)
            {
                lastReleaseDragScrollRadOnEllipse = scrollRadOnEllipse;
                if (IsRayIntersectWithPlane(pressedHandPosition, pressedHandDir, planePivot.position, -planePivot.forward, out startPressToDragPoint))
                {
                    startPressToDragPoint = planePivot.InverseTransformPoint(startPressToDragPoint);
                }
            }
        }

        /// <summary>
        /// Decides whether this press was a scroll or a click by how far the angle moved since the
        /// drag baseline; a move over 0.08 rad also starts the coast. The result depends on this
        /// running before Update copies the current angle into the baseline on release, since after
        /// that the difference is zero.
        /// </summary>
        public void OnSelectionRingPressUp(Hand inHand, InputInfo inInfo)
        {
            isLastPressUpScroll = false;
            float tempPressDownThanUpScrolled = Mathf.Abs(scrollRadOnEllipse - lastReleaseDragScrollRadOnEllipse);

            Debug.Log("[AltatroDestSelectionMenuView][OnSelectionRingPressUp] tempPressDownThanUpScrolled : " + tempPressDownThanUpScrolled);
            if (tempPressDownThanUpScrolled > pressUpAndDownThreshold)
            {
                isLastPressUpScroll = true;

                if (null != decaySpeedAndScrollingCoroutine)
                {
                    StopCoroutine(decaySpeedAndScrollingCoroutine);
                    decaySpeedAndScrollingCoroutine = null;
                }

                decaySpeedAndScrollingCoroutine = StartCoroutine(DecaySpeedAndScrolling());
            }
            else
            {
                isLastPressUpScroll = false;
            }
        }

        /// <summary>
        /// Wraps Unity's Plane.Raycast, which reports no hit when the ray is parallel to the plane
        /// or points away from it.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane tempPlane = new Plane(inPlaneNormal, inPlanePoint);
            Ray tempRay = new Ray(inRayOrigin, inRayDir);
            float tempIntersectRayDis = 0f;

            if (tempPlane.Raycast(tempRay, out tempIntersectRayDis))
            {
                // rayDistance 일때는 hitPoint
                outIntersectPoint = tempRay.GetPoint(tempIntersectRayDis);
                return true;
            }
            else
            {
                outIntersectPoint = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// Null entries in the button array are skipped.
        /// </summary>
        public void SetAllDestBtnsEnable(bool inEnable)
        {
            if (null != destButtons)
            {
                for (int i = 0; i < destButtons.Length; i++)
                {
                    if (null != destButtons[i])
                    {
                        destButtons[i].SetEnable(inEnable);
                    }
                }
            }
        }

        private void OnAltatroDestBtnHoverExitEvent(AltatroDestBtnHoverExitEvent inEvent)
        {
            if (Hand.RIGHT == inEvent.hand)
            {
                isRightHandHoverStay = false;
            }
            else if (Hand.LEFT == inEvent.hand)
            {
                isLeftHandHoverStay = false;
            }
        }

        /// <summary>
        /// A hover-stay event for a hand other than right or left clears both hover flags.
        /// </summary>
        private void OnAltatroDestBtnHoverStayEvent(AltatroDestBtnHoverStayEvent inEvent)
        {
            if (Hand.RIGHT == inEvent.hand)
            {
                isRightHandHoverStay = true;
            }
            else if (Hand.LEFT == inEvent.hand)
            {
                isLeftHandHoverStay = true;
            }
            else
            {
                isRightHandHoverStay = false;
                isLeftHandHoverStay = false;
            }
        }

        private void ShowDestBtnsTitles(bool inShow)
        {
            for (int i = 0; i < destButtons.Length; i++)
            {
                if (null != destButtons[i])
                {
                    destButtons[i].ShowTitles(inShow);
                }
            }
        }

        /// <summary>
        /// Coasts the angle after a release, then snaps. Starting speed is 1 + 2 * |scrollSpeed| /
        /// 30, so release speeds of 0, 15 and 30 give 1, 2 and 3 rad/s, which then fall by 0.5
        /// rad/s each second.
        /// </summary>
        private IEnumerator DecaySpeedAndScrolling()
        {
            slowDownScrollingSpeed = slowDownScrollingInitSpeed + scrollSpeedInfFactor * (1 - slowDownScrollingInitSpeed * (scrollSpeedMax - Mathf.Abs(scrollSpeed)) / scrollSpeedMax);
            slowDownScrollingDeceleration = slowDownScrollingInitDeceleration;
            Debug.Log("[AltatroDestSelectionMenuView][DecaySpeedAndScrolling] scrollSpeed : " + scrollSpeed + ", slowDownScrollingSpeed : " + slowDownScrollingSpeed + ", slowDownScrollingSpeedInitDecay : " + slowDownScrollingInitDeceleration);

            // A release speed of exactly zero counts as negative, so the coast then moves the
            // angle upward.
            bool tempSpeedSignPositive = scrollSpeed > 0f;
            float tempTimer = 1f;

            // The coast lasts at most one second and ends earlier once speed drops below the
            // initial speed of 1 or the angle hits a scroll limit. With speed 3 it runs the full
            // second and travels about 2.75 rad before clamping.
            while (tempTimer > 0f)
            {
                if (tempSpeedSignPositive)
                {
                    scrollRadOnEllipse -= slowDownScrollingSpeed * Time.deltaTime;
                }
                else
                {
                    scrollRadOnEllipse += slowDownScrollingSpeed * Time.deltaTime;
                }

                slowDownScrollingSpeed -= slowDownScrollingDeceleration * Time.deltaTime;

                if (slowDownScrollingSpeed < slowDownScrollingInitSpeed)
                {
                    tempTimer = 0f;
                    Debug.Log("[AltatroDestSelectionMenuView][DecaySpeedAndScrolling] speed to too low, just go to snap");
                }

                if (slowDownScrollingSpeed < 0f)
                {
                    slowDownScrollingSpeed = 0.001f;
                }

                tempTimer -= Time.deltaTime;

                if (scrollRadOnEllipse < endRadOnEllipse)
                {
                    scrollRadOnEllipse = endRadOnEllipse;
                    tempTimer = 0f;
                }

                if (scrollRadOnEllipse > startRadOnEllipse)
                {
                    scrollRadOnEllipse = startRadOnEllipse;
                    tempTimer = 0f;
                }

                yield return null;
            }

            // After the coast the angle tweens over smoothSnapPeriod seconds to the nearest step,
            // and the completion callback makes that step the baseline for the next drag.
            lastScrollRadOnEllipse = scrollRadOnEllipse;
            float tempNearestSnapRad = FindNearestSnap(scrollRadOnEllipse);
            Debug.Log("[AltatroDestSelectionMenuView][DecaySpeedAndScrolling] smooth scroll decay is end, try to snap, scrollRadOnEllipse : " + scrollRadOnEllipse + ", neares snap : " + tempNearestSnapRad);

            if (null != smoothSnapTweener)
            {
                smoothSnapTweener.Kill();
                smoothSnapTweener = null;
            }

            smoothSnapTweener = DOTween.To(SmoothSnapCallback, scrollRadOnEllipse, tempNearestSnapRad, smoothSnapPeriod).OnComplete(SmoothSanpCompleteCallback);
        }

        private void SmoothSnapCallback(float inValue)
        {
            scrollRadOnEllipse = inValue;
        }

        /// <summary>
        /// Without resetting the baseline here, the next drag would be measured from the angle
        /// before the coast and jump.
        /// </summary>
        private void SmoothSanpCompleteCallback()
        {
            lastReleaseDragScrollRadOnEllipse = scrollRadOnEllipse;
        }

        /// <summary>
        /// Returns the step angle with the smallest absolute distance to the input; on a tie the
        /// lower index wins because the comparison is strict. With no steps built, the input is
        /// returned unchanged.
        /// </summary>
        private float FindNearestSnap(float inCurScrollRad)
        {
            if (null == stepRads)
            {
                return inCurScrollRad;
            }

            float tempMinOffsetSum = float.MaxValue;
            int tempMinOffsetIdx = 0;
            for (int i = 0; i < stepRads.Length; i++)
            {
                float tempOffsetSum = Mathf.Abs(stepRads[i] - inCurScrollRad);
                if (tempOffsetSum < tempMinOffsetSum)
                {
                    tempMinOffsetSum = tempOffsetSum;
                    tempMinOffsetIdx = i;
                }
            }
            return stepRads[tempMinOffsetIdx];
        }

        /// <summary>
        /// Maps headset distance to transparency: (d - 0.6) / 0.2 clamped to 0..1, so 0.6 or closer
        /// gives 0, 0.7 gives 0.5 and 0.8 or farther gives 1. Skipped while the portal ring is
        /// grabbed.
        /// </summary>
        private void SetDestBallsTransparencyByDistance()
        {
            if (!isPortalClosing)
            {
                for (int i = 0; i < destButtons.Length; i++)
                {
                    float tempVal = (hmdDisChecker.DistanceWithHmd - 0.6f) / 0.19999999f;
                    if (tempVal > 1f)
                    {
                        tempVal = 1f;
                    }

                    if (tempVal < 0f)
                    {
                        tempVal = 0f;
                    }
                    destButtons[i].SetTransparency(tempVal);
                }
            }
        }

        /// <summary>
        /// The portal-closing flag is set while the ring is grabbed and cleared on release.
        /// </summary>
        private void OnAltatroPortalStartGrabRingEvent(AltatroPortalStartGrabRingEvent inEvent)
        {
            isPortalClosing = true;
        }

        private void OnAltatroPortalReleaseGrabRingEvent(AltatroPortalReleaseGrabRingEvent inEvent)
        {
            isPortalClosing = false;
        }

        /// <summary>
        /// Places the snap sound collider at button slot 1 for the current scroll angle; in Awake
        /// that is -2.967 + 0.374 + 0.931, about -1.662 rad.
        /// </summary>
        private void PutSnapSfxColliderToFirstStepRad()
        {
            if (null != snapSfxCollider)
            {
                if (ellipseCalc == null)
                {
                    ellipseCalc = new AltatroEllipseCalculator();
                }

                // the gap angle between Altatro DestButtons.
                float ballGapAngle = (activeBtnsEndRadOnEllipse - activeBtnsStartRadOnEllipse) / (destBallsInFront - 1);

                float tempOriginAngleOffsetWithScroll = activeBtnsStartRadOnEllipse + scrollRadOnEllipse;
                float ballResultAngle = tempOriginAngleOffsetWithScroll + ballGapAngle * 1;

                Vector2 tempEllipsePoint = ellipseCalc.Calc(Vector2.zero, ellipseLongRadius, ellipseShortRadius, ballResultAngle);
                Vector3 tempLocalPointOnEllipse = new Vector3(tempEllipsePoint.x, 0f, tempEllipsePoint.y);
                Vector3 tempRotatedPointOnEllipse = RotatePointAroundPivot(tempLocalPointOnEllipse, Vector3.zero, centerPivot.rotation.eulerAngles);
                snapSfxCollider.transform.position = centerPivot.position + tempRotatedPointOnEllipse;
            }
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so the value is 0 to 6.
        /// </summary>
        private void PlayBallComeOutFromBlackHoleSfx(GameObject inGo)
        {
            switch (Random.Range(0, 7))
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    break;
                case 7:
                    break;
            }
        }

        public void SetParentPortal(AltatroPortalTransitionHelper inPortal)
        {
            parentPortal = inPortal;
        }

        public AltatroPortalTransitionHelper GetParentPortal()
        {
            return parentPortal;
        }

        /// <summary>
        /// Toggles the ring collider's whole GameObject, not just the collider component; does
        /// nothing when no collider is assigned.
        /// </summary>
        public void SetDestMenuRingColliderActive(bool inActive)
        {
            if (null != destMenuRingCollider)
            {
                destMenuRingCollider.gameObject.SetActive(inActive);
            }
        }
    }
}
