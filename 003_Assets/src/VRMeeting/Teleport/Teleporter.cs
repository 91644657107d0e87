/*
 * Drives teleporting as a state machine of five state components that it adds to its own
 * GameObject. EventBus events switch between them. A movement request stores the target position
 * and direction and enters the moving state, while a rotation request stores the angle and enters
 * the rotation state. A host lock sends unforced movement requests and enable requests to the
 * rotation-only idle state instead. Awake builds the states, picks the first one from the static
 * Disable flag, and creates the camera rig adjuster and the hand-tracking controller. The handlers
 * are registered only while the component is enabled. The materials and parabola settings are
 * exposed read-only for the states to use.
 */
using CommonComponent;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.TeleportEvents;
using UnityEngine;
using VRMeeting.Teleport.States;

namespace VRMeeting.Teleport
{
    public class Teleporter : IStateManager
    {
        [SerializeField]
        private Material teleportableMat = null;
        [SerializeField]
        private Material nonteleportableMat = null;
        [SerializeField]
        private float parabolaDensity = 0.2f;
        [SerializeField]
        private int parabolaLinePosCount = 200;
        [SerializeField]
        private float parabolaVelocity = 0.7f;
        [SerializeField]
        private float parabolaGravity = 0.02f;

        public Material TeleportableMat { get { return teleportableMat; } }

        public Material NonteleportableMat { get { return nonteleportableMat; } }

        public float ParabolaDensity { get { return parabolaDensity; } }
        public int ParabolaLinePosCount { get { return parabolaLinePosCount; } }
        public float ParabolaVelocity { get { return parabolaVelocity; } }
        public float ParabolaGravity { get { return parabolaGravity; } }

        /// <summary>
        /// Position and direction are written only by movement requests and the angle only by
        /// rotation requests, so each keeps its last value while the other kind of request arrives.
        /// </summary>
        private Vector3 nextTargetPosition;
        private Vector3 nextTargetDirection;
        private float nextRotationAngle;

        public Vector3 NextTargetPosition { get { return nextTargetPosition; } }
        public Vector3 NextTargetDirection { get { return nextTargetDirection; } }
        public float NextRotationAngle { get { return nextRotationAngle; } }

        public int TargetRaycastLayerMask
        {
            get
            {
                // Combines the two layers into one bit mask. For example, if "Teleport" were layer
                // 8 and "TeleportTarget" layer 9, the mask would be 256 | 512 = 768.
                return ((1 << LayerMask.NameToLayer("Teleport")) |
                        (1 << LayerMask.NameToLayer("TeleportTarget")));
            }
        }

        CameraRigPositionAdjuster cameraRigPosAdjuster;

        public CameraRigPositionAdjuster CameraRigPosAdjuster { get { return cameraRigPosAdjuster; } }

        HandTrackingTeleportController handTrackingTeleportController;

        public HandTrackingTeleportController HandTrackingTeleportController { get { return handTrackingTeleportController; } }

        /// <summary>
        /// Changed only by the host control lock event, and it decides whether idle means full
        /// teleporting or rotation only.
        /// </summary>
        bool isTeleportLock = false;

        /// <summary>
        /// Static, so the setting is shared by every Teleporter; TeleporterStraightLineChanger
        /// switches it.
        /// </summary>
        public static bool UseParabola = true;

        /// <summary>
        /// Read only in Awake, so it must be set before a Teleporter wakes to make that Teleporter
        /// start disabled.
        /// </summary>
        public static bool Disable = false;

        public override void InitStates()
        {
            // Slot 3 holds the disabled state and slot 4 the rotation-only idle state. SetState is
            // only ever called with TeleporterStateID values cast to int, so keep these slots
            // consistent with those IDs.
            states = new IState[5];
            states[0] = gameObject.AddComponent<TeleporterIdleState>();
            states[1] = gameObject.AddComponent<TeleporterMovingState>();
            states[2] = gameObject.AddComponent<TeleporterRotationState>();
            states[4] = gameObject.AddComponent<TeleporterIdleRotationOnlyState>();
            states[3] = gameObject.AddComponent<TeleporterDisabledState>();
        }

        #region - Event Handler -

        private void OnStartTeleporting(StartTeleportingEvent theEvent)
        {
            // Rotation requests go through even while locked, because the lock blocks only moves.
            if (!theEvent.isRotation)
            {
                // A forced teleport bypasses the lock. An unforced one while locked is dropped
                // without storing its target, and the state falls back to rotation-only idle.
                if (isTeleportLock && !theEvent.isForcedTeleport)
                {
                    Debug.Log("[Teleporter][OnStartTeleporting] isTeleportLock : " + isTeleportLock + ", set teleport state to disabled");
                    SetState((int)TeleporterStateID.TELEPORTER_IDLEROTONLY_STATE);
                    return;
                }

                nextTargetPosition = theEvent.targetPosition;
                nextTargetDirection = theEvent.targetDirection;
                SetState((int)TeleporterStateID.TELEPORTER_MOVING_STATE);
            }
            else
            {
                nextRotationAngle = theEvent.rotationAngle;
                SetState((int)TeleporterStateID.TELEPORTER_ROTATION_STATE);
            }
        }

        private void OnEnableTeleporting(EnableTeleportingEvent theEvent)
        {
            Debug.Log("[Teleporter][OnEnableTeleporting] isTeleportLock : " + isTeleportLock);
            // Re-enabling respects the lock, so a locked viewer returns to rotation only and not
            // to full idle.
            if (isTeleportLock)
            {
                Debug.Log("[Teleporter][OnEnableTeleporting] isTeleportLock : " + isTeleportLock + ", set teleport state to rotate only");
                SetState((int)TeleporterStateID.TELEPORTER_IDLEROTONLY_STATE);
            }
            else
            {
                SetState((int)TeleporterStateID.TELEPORTER_IDLE_STATE);
            }
        }

        private void OnDisableTeleporting(DisableTeleportingEvent theEvent)
        {
            // Disabling ignores the lock and leaves isTeleportLock as it is, so a later enable
            // still honours a lock that is in place.
            SetState((int)TeleporterStateID.TELEPORTER_DISABLED_STATE);
        }

        private void OnHostControlBeRequestedToLockTeleportEvent(HostControlBeRequestedToLockTeleportEvent inEvent)
        {
            Debug.Log("[Teleporter][OnHostControlBeRequestedToLockTeleportEvent][Enter] lock : " + inEvent.isLock);
            // The flag is stored before the state switch. Unlocking always goes to full idle, even
            // if teleporting had been disabled by a DisableTeleportingEvent.
            isTeleportLock = inEvent.isLock;
            if (inEvent.isLock)
            {
                SetState((int)TeleporterStateID.TELEPORTER_IDLEROTONLY_STATE);
            }
            else
            {
                SetState((int)TeleporterStateID.TELEPORTER_IDLE_STATE);
            }
            Debug.Log("[Teleporter][OnHostControlBeRequestedToLockTeleportEvent][Leave]");
        }

        #endregion

        #region - MonoBehaviour Callback -

        void Awake()
        {
            InitStates();

            if (Disable)
            {
                SetState((int)TeleporterStateID.TELEPORTER_DISABLED_STATE);
            }
            else
            {
                SetState((int)TeleporterStateID.TELEPORTER_IDLE_STATE);
            }

            cameraRigPosAdjuster = new CameraRigPositionAdjuster();

            // The coroutine runs on this component, so it ends if the GameObject is deactivated or
            // destroyed.
            StartCoroutine(cameraRigPosAdjuster.WaitToEnableDelayMechanism());

            handTrackingTeleportController = gameObject.AddComponent<HandTrackingTeleportController>();
        }

        void OnEnable()
        {
            // Events that arrive while this component is disabled are missed, including lock
            // changes.
            EventBus.StartListeningEvent(new Callback<StartTeleportingEvent>(OnStartTeleporting));
            EventBus.StartListeningEvent(new Callback<EnableTeleportingEvent>(OnEnableTeleporting));
            EventBus.StartListeningEvent(new Callback<DisableTeleportingEvent>(OnDisableTeleporting));
            EventBus.StartListeningEvent(new Callback<HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent));
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent(new Callback<StartTeleportingEvent>(OnStartTeleporting));
            EventBus.StopListeningEvent(new Callback<EnableTeleportingEvent>(OnEnableTeleporting));
            EventBus.StopListeningEvent(new Callback<DisableTeleportingEvent>(OnDisableTeleporting));
            EventBus.StopListeningEvent(new Callback<HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent));
        }

        void OnDestroy()
        {
            // Only drops the references; the state components themselves are not destroyed here.
            curState = null;

            for (int i = 0; i < states.Length; ++i)
            {
                states[i] = null;
            }
        }

        #endregion

    }
}
