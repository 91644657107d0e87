/*
 * Draws a cyan arc from a hand or controller to this object while the user points at it, and sends
 * the user through the attached portal when they release the trigger or pinch. Each frame Update
 * casts one ray per hand against the UI layers, and IsPointToPreview reports a hit only when the
 * nearest hit is this object's own collider. Changes in pointing state raise left or right preview
 * events, switch the portal between hover and normal animations, and start or stop the portal's
 * auto-close countdown through the hand properties. The arcs are built lazily as separate scene
 * objects and sampled by SampleParabolaPoint. While a teleport search is active, started and
 * stopped by bus events, all pointing is suspended.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections.Generic;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.UI
{
    public class ViverseParabolaPointer : MonoBehaviour
    {
        /// <summary>
        /// Portal whose animations are switched on hover and whose scene change TransitToOtherRoom
        /// triggers.
        /// </summary>
        [SerializeField]
        private ViversePortalTransitionHelper portal = null;
        /// <summary>
        /// Optional; when set, its auto-close countdown is paused while a hand points here and
        /// resumed when pointing ends.
        /// </summary>
        [SerializeField]
        protected ViverseSuperAppPortalController superAppPortal = null;
        /// <summary>
        /// Arc objects are created as root objects, not children of this one, so OnDestroy must
        /// destroy them explicitly.
        /// </summary>
        private GameObject parabolaGoForRight = null;
        private GameObject parabolaGoForLeft = null;

        /// <summary>
        /// Only colliders on these layers can block or receive the pointing ray; Awake folds them
        /// into layerMask.
        /// </summary>
        private string[] targetRaycastLayerNames = new string[]
        {
            "UI",
            "OverlayUI"
        };
        private LineRenderer parabolaLineForRight = null;
        private LineRenderer parabolaLineForLeft = null;
        /// <summary>
        /// Hits closer than this, in world units, are not counted as pointing, so a hand held
        /// against the object shows no arc.
        /// </summary>
        private readonly float minDistance = 0.4f;
        /// <summary>
        /// Reused point buffers, cleared and refilled on each draw to avoid allocating a new list
        /// per frame.
        /// </summary>
        List<Vector3> linePointsForRight = new List<Vector3>();
        List<Vector3> linePointsForLeft = new List<Vector3>();
        private Material sharedMaterial = null;
        int layerMask;
        /// <summary>
        /// True on Focus or Hubble headsets whose controller reports no positional tracking; then
        /// only the dominant hand gets an arc.
        /// </summary>
        private bool isHueFocus3Dof = false;
        private bool isRightHandPoint = false;
        private bool isLeftHandPoint = false;
        /// <summary>
        /// TransitToOtherRoom does nothing while this is true.
        /// </summary>
        private bool isPressedUp = false;
        /// <summary>
        /// Set and cleared by the teleport search events; while true, Update hides both arcs and
        /// skips pointing checks.
        /// </summary>
        private bool isShowingTeleportParabola = false;
        private void Awake()
        {
            // The right controller is preferred for the tracking check, falling back to the left
            // when there is no right controller.
            IControllerManager controller = VRSystem.instance.RightControllerManager;
            if (null == controller)
                controller = VRSystem.instance.LeftControllerManager;
            if (VRHeadSetDevice.Focus == VRSystem.instance.CurrentHeadSetDevice || VRHeadSetDevice.Hubble == VRSystem.instance.CurrentHeadSetDevice)
            {
                if (ControllerTrackingType.NO_POS == controller.TrackingType())
                    isHueFocus3Dof = true;
            }
            // One material is shared by both arcs and assigned through sharedMaterial, so color
            // changes go through the renderer's start and end colors instead.
            if (null == sharedMaterial)
                sharedMaterial = new Material(Shader.Find("UI/Unlit/Text"));
            foreach (string tmpLayerName in targetRaycastLayerNames)
            {
                // Each named layer adds its bit; for example layers 5 and 6 would give a mask of
                // 32 | 64 = 96.
                layerMask |= 1 << LayerMask.NameToLayer(tmpLayerName);
            }
        }

        private void OnEnable()
        {
            // Subscriptions are paired with OnDisable so a disabled pointer does not react to
            // teleport search events.
            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPointEvent);
            EventBus.StartListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPointEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPointEvent);
            EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPointEvent);
        }

        private void OnDestroy()
        {
            if (null != parabolaGoForRight)
                Destroy(parabolaGoForRight);
            if (null != parabolaGoForLeft)
                Destroy(parabolaGoForLeft);
            // Sends false for both hands so listeners do not keep showing a preview after this
            // object is gone.
            EventBus.TriggerEvent(new ViverseRightHandPointToPortalPreviewEvent(false));
            EventBus.TriggerEvent(new ViverseLeftHandPointToPortalPreviewEvent(false));
        }

        public bool IsRightHandPoint
        {
            get { return isRightHandPoint; }
            // Acts only on a real change: moving from true to false starts the portal's auto-close
            // countdown if the auto-close setting is on, and moving from false to true stops it.
            // Setting the same value again does nothing besides the assignment.
            set
            {
                if (isRightHandPoint != value)
                {
                    if (isRightHandPoint)
                    {
                        if (null != superAppPortal && PDSSettingsUtils.GetAutoClosePortals())
                            superAppPortal.StartCountDownAutoClose();
                    }
                    else
                    {
                        if (null != superAppPortal)
                            superAppPortal.StopCountDownAutoClose();
                    }
                }
                isRightHandPoint = value;
            }
        }
        public bool IsLeftHandPoint
        {
            get { return isLeftHandPoint; }
            // Same countdown handling as IsRightHandPoint, for the left hand.
            set
            {
                if (isLeftHandPoint != value)
                {
                    if (isLeftHandPoint)
                    {
                        if (null != superAppPortal && PDSSettingsUtils.GetAutoClosePortals())
                            superAppPortal.StartCountDownAutoClose();
                    }
                    else
                    {
                        if (null != superAppPortal)
                            superAppPortal.StopCountDownAutoClose();
                    }
                }
                isLeftHandPoint = value;
            }
        }

        void Update()
        {
            // During a teleport search any visible arc is hidden and its hand is reset to not
            // pointing, with a false preview event and the normal portal animation, so the portal
            // and the teleport arc are never shown together.
            if (isShowingTeleportParabola)
            {
                if (null != parabolaLineForRight && parabolaLineForRight.gameObject.activeSelf)
                {
                    parabolaLineForRight.gameObject.SetActive(false);
                    IsRightHandPoint = false;
                    EventBus.TriggerEvent(new ViverseRightHandPointToPortalPreviewEvent(false));
                    if (null != portal)
                        portal.PlayNormalAnim();
                }
                if (null != parabolaLineForLeft && parabolaLineForLeft.gameObject.activeSelf)
                {
                    parabolaLineForLeft.gameObject.SetActive(false);
                    IsLeftHandPoint = false;
                    EventBus.TriggerEvent(new ViverseLeftHandPointToPortalPreviewEvent(false));
                    if (null != portal)
                        portal.PlayNormalAnim();
                }
                return;
            }

            bool isRightPointToPreview = false;
            bool isLeftPointToPreview = false;

            Vector3 rightHitPoint = Vector3.zero;
            Vector3 leftHitPoint = Vector3.zero;

            float rightDistance = 0.0f;
            float leftDistance = 0.0f;

            // When hand tracking is detected, the hand ray objects are the ray sources; otherwise
            // each controller is used only if its manager and object exist, leaving that hand not
            // pointing.
            if (HandTrackingSystem.instance.IsDetectedHandTracking)
            {
                isRightPointToPreview = IsPointToPreview(HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position,
                    HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward,
                    out rightHitPoint, out rightDistance);
                isLeftPointToPreview = IsPointToPreview(HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position,
                    HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward,
                    out leftHitPoint, out leftDistance);
            }
            else
            {
                if (null != VRSystem.instance.RightControllerManager && null != VRSystem.instance.RightControllerManager.ControllerObj)
                {
                    isRightPointToPreview = IsPointToPreview(VRSystem.instance.RightControllerManager.ControllerObj.transform.position,
                        VRSystem.instance.RightControllerManager.ControllerObj.transform.forward,
                        out rightHitPoint, out rightDistance);
                }
                if (null != VRSystem.instance.LeftControllerManager && null != VRSystem.instance.LeftControllerManager.ControllerObj)
                {
                    isLeftPointToPreview = IsPointToPreview(VRSystem.instance.LeftControllerManager.ControllerObj.transform.position,
                        VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward,
                        out leftHitPoint, out leftDistance);
                }
            }

            // Applies the minimum distance; a missed ray leaves the distance at 0 or 100, and in
            // both cases pointing is already false.
            if (rightDistance >= 0.0f && rightDistance <= minDistance)
                isRightPointToPreview = false;

            if (leftDistance >= 0.0f && leftDistance <= minDistance)
                isLeftPointToPreview = false;

            // The preview event and animation fire only on the frame the pointing state changes,
            // then the property setter handles the countdown.
            if (IsRightHandPoint != isRightPointToPreview)
            {
                if (IsRightHandPoint)
                {
                    EventBus.TriggerEvent(new ViverseRightHandPointToPortalPreviewEvent(false));
                    if (null != portal)
                        portal.PlayNormalAnim();
                }
                else
                {
                    EventBus.TriggerEvent(new ViverseRightHandPointToPortalPreviewEvent(true));
                    if (null != portal)
                        portal.PlayHoverAnim();
                }
                IsRightHandPoint = isRightPointToPreview;
            }

            if (IsLeftHandPoint != isLeftPointToPreview)
            {
                if (IsLeftHandPoint)
                {
                    EventBus.TriggerEvent(new ViverseLeftHandPointToPortalPreviewEvent(false));
                    if (null != portal)
                        portal.PlayNormalAnim();
                }
                else
                {
                    EventBus.TriggerEvent(new ViverseLeftHandPointToPortalPreviewEvent(true));
                    if (null != portal)
                        portal.PlayHoverAnim();
                }
                IsLeftHandPoint = isLeftPointToPreview;
            }

            // The arc is created if needed and redrawn every frame while pointing, from the ray
            // source to the hit point.
            if (IsRightHandPoint)
            {
                InitializeParabolaLineForRight();
                if (HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    DrawParabolaLine(HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position,
                        rightHitPoint, true);
                }
                else
                {
                    DrawParabolaLine(VRSystem.instance.RightControllerManager.ControllerObj.transform.position,
                        rightHitPoint, true);
                }

                // Release of the trigger or of a pinch confirms the portal; both checks are
                // polled, so either input method works.
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT) || HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
                {
                    TransitToOtherRoom();
                }
            }
            else
            {
                if (null != parabolaLineForRight)
                    parabolaLineForRight.gameObject.SetActive(false);
            }

            if (IsLeftHandPoint)
            {
                InitializeParabolaLineForLeft();
                if (HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    DrawParabolaLine(HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position,
                        leftHitPoint, false);
                }
                else
                {
                    DrawParabolaLine(VRSystem.instance.LeftControllerManager.ControllerObj.transform.position,
                        leftHitPoint, false);
                }

                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT) || HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
                {
                    TransitToOtherRoom();
                }
            }
            else
            {
                if (null != parabolaLineForLeft)
                    parabolaLineForLeft.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Casts a 25 unit ray into at most 10 hits on the UI layers and picks the nearest with a
        /// live game object. It returns true with that point and distance only if the nearest hit
        /// is this object. Any other object in front blocks the pointing, and a miss returns false
        /// with distance 100.
        /// </summary>
        private bool IsPointToPreview(Vector3 inStartPoint, Vector3 inDir, out Vector3 outHitPoint, out float outDistance)
        {
            RaycastHit[] hits = new RaycastHit[10];
            int hitCount = Physics.RaycastNonAlloc(new Ray(inStartPoint, inDir), hits, 25.0f, layerMask);
            outHitPoint = Vector3.zero;
            outDistance = 100.0f;
            int index = 0;
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; ++i)
                {
                    if (null != hits[i].collider.gameObject && hits[i].distance < outDistance)
                    {
                        index = i;
                        outDistance = hits[i].distance;
                    }
                }
                // Comparing instance IDs checks that the collider sits on this very game object,
                // not on a child.
                if (hits[index].collider.gameObject.GetInstanceID() == this.gameObject.GetInstanceID())
                {
                    outHitPoint = hits[index].point;
                    outDistance = hits[index].distance;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Button and hover callbacks are empty; pointing and confirmation are polled in Update.
        /// </summary>
        public void OnButtonPressDown(Hand hand, InputInfo info)
        {

        }

        public void OnButtonPressUp(Hand hand, InputInfo info)
        {

        }

        public void OnButtonPressUpNoMatterHovering(Hand inHand)
        {

        }

        public void OnEverySingleHandHoverEnter(Hand hand, InputInfo info)
        {

        }

        public void OnEverySingleHandHoverStay(Hand hand, InputInfo info)
        {

        }

        /// <summary>
        /// Draws 41 points from start to end along an arc whose height is a quarter of the straight
        /// distance, clamped to 0.05 to 0.5. For example, a 1 unit reach gives height 0.25, a 4
        /// unit reach is capped at 0.5, and 0.1 units is raised to 0.05. Nothing is drawn in non-VR
        /// mode or when that hand's line was never created or has been destroyed.
        /// </summary>
        private void DrawParabolaLine(Vector3 inStartPoint, Vector3 inEndPoint, bool inIsRight)
        {
            if (VRSystem.instance.IsNonVRMode)
                return;
            if (inIsRight)
            {
                if (null == parabolaLineForRight)
                    return;
                if (!parabolaLineForRight.gameObject.activeSelf)
                    parabolaLineForRight.gameObject.SetActive(true);
            }
            else
            {
                if (null == parabolaLineForLeft)
                    return;
                if (!parabolaLineForLeft.gameObject.activeSelf)
                    parabolaLineForLeft.gameObject.SetActive(true);
            }
            if (inIsRight)
                linePointsForRight.Clear();
            else
                linePointsForLeft.Clear();
            int lineResolution = 40;
            float height = Vector3.Magnitude(inEndPoint - inStartPoint) * 0.25f;
            if (height < 0.05f)
                height = 0.05f;
            if (height > 0.5f)
                height = 0.5f;
            // Runs for 0 to 40 inclusive, so t goes from 0 to 1 in steps of 0.025 and both
            // endpoints are on the line.
            for (float denominator = 0; denominator < lineResolution + 1; denominator++)
            {
                Vector3 point = SampleParabolaPoint(inStartPoint, inEndPoint, height, (float)denominator / lineResolution);
                if (inIsRight)
                    linePointsForRight.Add(point);
                else
                    linePointsForLeft.Add(point);
            }
            if (inIsRight)
            {
                // positionCount must be set before SetPositions so the renderer holds exactly the
                // sampled points.
                parabolaLineForRight.positionCount = linePointsForRight.Count;
                parabolaLineForRight.SetPositions(linePointsForRight.ToArray());
            }
            else
            {
                parabolaLineForLeft.positionCount = linePointsForLeft.Count;
                parabolaLineForLeft.SetPositions(linePointsForLeft.ToArray());
            }
        }

        public void OnEverySingleHandHoverExit(Hand hand, InputInfo info)
        {

        }

        /// <summary>
        /// On 3DoF headsets the line is kept only when the right controller is the dominant hand,
        /// and the left arc is then destroyed. Otherwise the right arc is destroyed and a false
        /// preview is sent. On other devices the arc is always allowed. An existing arc is reused,
        /// so setup runs once per arc.
        /// </summary>
        private void InitializeParabolaLineForRight()
        {
            bool isInitialize = false;
            if (isHueFocus3Dof)
            {
                IControllerManager rightController = VRSystem.instance.RightControllerManager;
                if (null != rightController && rightController.isDominantHand)
                {
                    Debug.Log("[ViverseParabolaPointer][InitializeParabolaLineForRight] It's 3 DOF and right hand controller is dominant hand, destroy left hand parabola line and create for right hand");
                    isInitialize = true;
                    if (null != parabolaGoForLeft)
                    {
                        Destroy(parabolaGoForLeft);
                        EventBus.TriggerEvent(new ViverseLeftHandPointToPortalPreviewEvent(false));
                    }
                }
            }
            else
                isInitialize = true;

            if (isInitialize)
            {
                if (null != parabolaGoForRight)
                    return;
                parabolaGoForRight = new GameObject("ParabolaArcRight");
                parabolaLineForRight = parabolaGoForRight.AddComponent<LineRenderer>();
                parabolaLineForRight.sharedMaterial = sharedMaterial;
                parabolaLineForRight.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                parabolaLineForRight.receiveShadows = false;
                parabolaLineForRight.allowOcclusionWhenDynamic = false;
                parabolaLineForRight.widthMultiplier = 0.01f;
                UpdateColorForRight(Color.cyan);
            }
            else
            {
                if (null != parabolaGoForRight)
                {
                    Destroy(parabolaGoForRight);
                    EventBus.TriggerEvent(new ViverseRightHandPointToPortalPreviewEvent(false));
                }
            }
        }

        /// <summary>
        /// Mirror of InitializeParabolaLineForRight with the hands swapped, so on a 3DoF headset at
        /// most one arc exists at a time.
        /// </summary>
        private void InitializeParabolaLineForLeft()
        {
            bool isInitialize = false;
            if (isHueFocus3Dof)
            {
                IControllerManager leftController = VRSystem.instance.LeftControllerManager;
                if (null != leftController && leftController.isDominantHand)
                {
                    Debug.Log("[ViverseParabolaPointer][InitializeParabolaLineForLeft] It's 3 DOF and left hand controller is dominant hand, destroy right hand parabola line and create for left hand");
                    isInitialize = true;
                    if (null != parabolaGoForRight)
                    {
                        Destroy(parabolaGoForRight);
                        EventBus.TriggerEvent(new ViverseRightHandPointToPortalPreviewEvent(false));
                    }
                }
            }
            else
                isInitialize = true;

            if (isInitialize)
            {
                if (null != parabolaGoForLeft)
                    return;
                parabolaGoForLeft = new GameObject("ParabolaArcLeft");
                parabolaLineForLeft = parabolaGoForLeft.AddComponent<LineRenderer>();
                parabolaLineForLeft.sharedMaterial = sharedMaterial;
                parabolaLineForLeft.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                parabolaLineForLeft.receiveShadows = false;
                parabolaLineForLeft.allowOcclusionWhenDynamic = false;
                parabolaLineForLeft.widthMultiplier = 0.01f;
                UpdateColorForLeft(Color.cyan);
            }
            else
            {
                if (null != parabolaGoForLeft)
                {
                    Destroy(parabolaGoForLeft);
                    EventBus.TriggerEvent(new ViverseLeftHandPointToPortalPreviewEvent(false));
                }
            }
        }

        /// <summary>
        /// Sets the same color at both ends, so the arc is one solid color.
        /// </summary>
        private void UpdateColorForRight(Color newColor)
        {
            if (null != parabolaLineForRight)
            {
                parabolaLineForRight.startColor = newColor;
                parabolaLineForRight.endColor = newColor;
            }
        }

        private void UpdateColorForLeft(Color newColor)
        {
            if (null != parabolaLineForLeft)
            {
                parabolaLineForLeft.startColor = newColor;
                parabolaLineForLeft.endColor = newColor;
            }
        }


        /// <summary>
        /// Returns the point at fraction inTime along the straight segment from start to end,
        /// pushed sideways by sin(pi * t) * inHeight. The offset is zero at both ends and largest,
        /// equal to inHeight, at t = 0.5.
        /// </summary>
        private Vector3 SampleParabolaPoint(Vector3 inStartPoint, Vector3 inEndPoint, float inHeight, float inTime)
        {
            // When the two ends are within 0.1 in height, the arc is simply lifted along world up.
            // The general branch would be unstable here because the horizontal vector nearly
            // equals travelDirection and their cross product tends to zero.
            if (Mathf.Abs(inStartPoint.y - inEndPoint.y) < 0.1f)
            {
                //travelDirection is a horizontal direction
                Vector3 travelDirection = inEndPoint - inStartPoint;

                Vector3 result = inStartPoint + inTime * travelDirection;
                result.y += Mathf.Sin(inTime * Mathf.PI) * inHeight;
                return result;
            }
            else
            {
                Vector3 travelDirection = inEndPoint - inStartPoint;
                // The horizontal part of travelDirection: end minus the point at the start's x and
                // z but the end's height. If the end is straight above or below the start, this is
                // zero, up normalizes to zero, and the arc collapses to a straight segment.
                Vector3 levelDirection = inEndPoint - new Vector3(inStartPoint.x, inEndPoint.y, inStartPoint.z);
                Vector3 right = Vector3.Cross(travelDirection, levelDirection);
                Vector3 up;
                // The sign is chosen so the bend has a positive y part either way. For example,
                // travel (1, 1, 0) with level (1, 0, 0) gives right (0, 0, -1) and up (-1, 1, 0),
                // while travel (1, -1, 0) gives right (0, 0, 1) and up (1, 1, 0).
                if (inEndPoint.y > inStartPoint.y)
                    up = Vector3.Cross(-right, travelDirection);
                else
                    up = Vector3.Cross(travelDirection, -right);

                return inStartPoint + (inTime * travelDirection) + (Mathf.Sin(inTime * Mathf.PI) * inHeight * up.normalized);
            }
        }

        private void OnStartSearchingTeleportingPointEvent(StartSearchingTeleportingPointEvent inEvent)
        {
            isShowingTeleportParabola = true;
        }

        private void OnStopSearchingTeleportingPointEvent(StopSearchingTeleportingPointEvent inEvent)
        {
            isShowingTeleportParabola = false;
        }

        /// <summary>
        /// Called from Update when a pointing hand releases its trigger or pinch; subclasses can
        /// override it to change what confirming does.
        /// </summary>
        protected virtual void TransitToOtherRoom()
        {
            if (isPressedUp)
                return;
            portal.DisconnectAndGotoPortalScene();
        }
    }
}
