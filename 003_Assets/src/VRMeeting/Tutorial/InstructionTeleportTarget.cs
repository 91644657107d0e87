/*
 * Turns a tutorial teleport destination on and off and, when the player teleports onto it, can
 * rotate the camera rig toward a seat. The enabled flag of teleportEnterCollider is the shared
 * on/off state: UnInit clears it and ResetInstruction sets it. That flag then decides whether
 * UseTeleportTargetPosition is true, whether the marker appears when a teleport search starts, and
 * whether arriving triggers the automatic turn. OnEnable subscribes to the search start and stop
 * events on EventBus, and OnDisable removes both subscriptions. The enter, exit and hover
 * overrides also switch the info icon and effect objects and fire the Inspector-assigned
 * UnityEvents.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Teleport;

namespace VRMeeting.Tutorial
{
    public class InstructionTeleportTarget : TeleportableTarget
    {
        /// <summary>
        /// Its enabled flag is the only on/off state this class reads. The property below, the
        /// search-start handler and OnTeleportEnter all test it.
        /// </summary>
        [SerializeField]
        private Collider teleportEnterCollider;
        [SerializeField]
        private GameObject teleportEnterVisual;
        [SerializeField]
        private UnityEvent teleportEnterEvent;
        [SerializeField]
        private UnityEvent teleportExitEvent;

        [SerializeField]
        private bool forceFaceDirection;
        [SerializeField]
        private Transform seatDirTransform;
        /// <summary>
        /// Horizontal unit vector from the target toward the seat. When seatDirTransform is set,
        /// OnEnable overwrites it; otherwise the value entered in the Inspector is used unchanged.
        /// </summary>
        [SerializeField]
        private Vector3 seatDirection;

        [SerializeField] private GameObject growVfx;

        [SerializeField]
        private GameObject infoIcon;

        [SerializeField] private GameObject infoIcon_normal;
        [SerializeField] private GameObject infoIcon_hightlight;

        /// <summary>
        /// Follows the collider's enabled flag, so after UnInit this reports false until
        /// ResetInstruction runs again.
        /// </summary>
        public override bool UseTeleportTargetPosition
        {
            get { return teleportEnterCollider.enabled; }
        }

        #region Teleport

        public void UnInit()
        {
            Debug.Log("[InstructionTeleportTarget][UnInit][Enter] " + gameObject.name);
            teleportEnterCollider.enabled = false;
            teleportEnterVisual.SetActive(false);
            Debug.Log("[InstructionTeleportTarget][UnInit][Leave] " + gameObject.name);
        }

        /// <summary>
        /// This does not show teleportEnterVisual. The marker only appears on the next search-start
        /// event, and only because the collider is enabled again.
        /// </summary>
        public void ResetInstruction()
        {
            Debug.Log("[InstructionTeleportTarget][ResetInstruction][Enter] " + gameObject.name);
            teleportEnterCollider.enabled = true;
            if (infoIcon != null)
            {
                infoIcon.SetActive(true);
            }
            Debug.Log("[InstructionTeleportTarget][ResetInstruction][Leave] " + gameObject.name);
        }

        protected override void OnTeleportEnter()
        {
            Debug.Log("[InstructionTeleportTarget][OnTeleportEnter][Enter] " + gameObject.name);
            // The turn happens only when forcing is requested and the target is currently active.
            // The enter event fires in every case.
            if (forceFaceDirection && teleportEnterCollider.enabled)
                StartCoroutine(DelayFaceDirection(seatDirection));
            teleportEnterEvent.Invoke();
            Debug.Log("[InstructionTeleportTarget][OnTeleportEnter][Leave] " + gameObject.name);
        }

        public void RefreshInfoIcon(bool isInfoIconEnabled)
        {
            if (infoIcon != null)
            {
                infoIcon.SetActive(isInfoIconEnabled);
            }
        }

        protected override void OnTeleportExit()
        {
            Debug.Log("[InstructionTeleportTarget][OnTeleportExit][Enter] " + gameObject.name);
            if (infoIcon != null)
            {
                infoIcon.SetActive(false);
            }
            teleportExitEvent.Invoke();
            Debug.Log("[InstructionTeleportTarget][OnTeleportExit][Leave] " + gameObject.name);
        }
        /// <summary>
        /// The normal and highlight icons are swapped only when both are assigned, so one icon can
        /// never be left without the other.
        /// </summary>
        protected override void OnHoverEnter()
        {
            Debug.Log("[InstructionTeleportTarget][OnHoverEnter] " + gameObject.name);
            if (growVfx != null)
            {
                growVfx.SetActive(true);
            }
            if (infoIcon_normal != null && infoIcon_hightlight != null)
            {
                infoIcon_normal.SetActive(false);
                infoIcon_hightlight.SetActive(true);
            }
        }
        protected override void OnHoverExit()
        {
            Debug.Log("[InstructionTeleportTarget][OnHoverExit] " + gameObject.name);
            if (growVfx != null)
            {
                growVfx.SetActive(false);
            }
            if (infoIcon_normal != null && infoIcon_hightlight != null)
            {
                infoIcon_normal.SetActive(true);
                infoIcon_hightlight.SetActive(false);
            }
        }

        #endregion Teleport

        #region MonoBehaviour

        private void OnEnable()
        {
            if (seatDirTransform != null)
            {
                // The vector is flattened and then normalized, so only heading counts. Example:
                // target (0,0,0) and seat (3,2,4) give (3,0,4), then (0.6,0,0.8). If the seat sits
                // directly above the target, the result is zero and FaceDirection later computes a
                // zero angle.
                seatDirection = seatDirTransform.position - this.TeleportTargetPosition;
                seatDirection.y = 0;
                seatDirection = seatDirection.normalized;
            }
            else
            {
                Debug.LogError("[InstructionTeleportTarget][OnEnable] seatDirTransform is null");
            }
            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnReceiveStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<StopSearchingTeleportingPointEvent>(OnReceiveStopSearchingTeleportingPoint);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnReceiveStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnReceiveStopSearchingTeleportingPoint);
        }

        #endregion MonoBehaviour

        #region Event Call Back

        private void OnReceiveStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            if (teleportEnterCollider.enabled)
            {
                teleportEnterVisual.SetActive(true);
            }
        }

        private void OnReceiveStopSearchingTeleportingPoint(StopSearchingTeleportingPointEvent theEvent)
        {
            teleportEnterVisual.SetActive(false);
        }

        #endregion Event Call Back

        /// <summary>
        /// Waits 0.3 s before turning. The coroutine runs on this component, so deactivating its
        /// GameObject during the wait cancels the turn.
        /// </summary>
        private static IEnumerator DelayFaceDirection(Vector3 seatDirection)
        {
            Debug.Log("[InstructionTeleportTarget][DelayFaceDirection]");
            yield return new WaitForSeconds(0.3f);
            FaceDirection(seatDirection);
        }

        private static void FaceDirection(Vector3 seatDirection)
        {
            Debug.Log("[InstructionTeleportTarget][FaceDirection]");
            var hmdDir = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            hmdDir.y = 0;
            // Vector3.Angle is unsigned (0–180), so the y sign of the cross product picks the turn
            // direction. Example: head forward (0,0,1) and seat (1,0,0) give angle 90 and cross
            // (0,1,0), so +90. Rotating the rig +90° about world up around the head position turns
            // the view onto the seat while the head stays in place.
            var angle = Vector3.Angle(hmdDir, seatDirection);
            angle *= Vector3.Cross(hmdDir, seatDirection).y >= 0 ? 1 : -1;
            VRSystem.instance.CameraRigRoot.transform.RotateAround(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, Vector3.up, angle);
        }
    }
}
