/*
 * Seat-style teleport target that shows a hint mesh while the player aims a teleport, and turns
 * the player after they land. Bus events drive its visibility. Start and stop searching show and
 * hide the mesh. Occupy and release events for this seat's index hide it or re-enable it, and
 * disable or restore its collider. Hovering swaps the material's emission colour. Teleporting in
 * waits 0.3 s, then rotates the camera rig about the head toward seatDirection.
 */
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Teleport;

namespace VRMeeting.Altatro
{
    public class AltatroTeleportableHint : TeleportableTarget
    {
        #region Inherit: Teleport

        public override Vector3 TeleportTargetPosition
        {
            // The landing point is this object's own position, with no floor search.
            get { return transform.position; }
        }

        #endregion Inherit: Teleport

        #region Editor's variables

        /// <summary>
        /// An empty or null value means the seat is free; OnReceiveOccupyingSeatEvent sets it and
        /// OnReceiveReleasingSeatEvent clears it.
        /// </summary>
        [SerializeField] private string occupiedUserId;
        /// <summary>
        /// Seat events carrying a different index are ignored.
        /// </summary>
        [SerializeField] private int seatIndex;

        /// <summary>
        /// Horizontal direction the player is turned to face after teleporting in;
        /// ForceSetSitDirection can replace it.
        /// </summary>
        [SerializeField] private Vector3 seatDirection;
        [SerializeField] private Transform genieDirTransform;
        [SerializeField] private Transform seatDirTransform;

        [SerializeField] private MeshRenderer seatRenderer;
        [SerializeField] private Transform seatPosition;

        [SerializeField] private bool canNotBeHostControlLocked;
        /// <summary>
        /// When true, the hint is never shown and a release does not re-enable the collider.
        /// </summary>
        [SerializeField] private bool canNotBeTeleportedIn;

        #endregion

        #region Internal variables

        private MeshRenderer thisRenderer;
        private Material thisMaterial;
        private Collider thisCollider;
        private Color originalColor;

        private bool isSearchingTeleportingPoint;

        #endregion

        #region prefab setting
        public bool CanNotBeHostControlLocked { get { return canNotBeHostControlLocked; } }
        #endregion

        #region Unity methods

        private void Start()
        {
            // seatRenderer takes priority over this object's own MeshRenderer, and one of the two
            // must exist or the next line throws.
            thisRenderer = seatRenderer ? seatRenderer : GetComponent<MeshRenderer>();
            // Renderer.material gives a per-renderer material instance, so emission changes affect
            // only this seat.
            thisMaterial = thisRenderer.material;
            thisCollider = GetComponent<Collider>();
            if (thisMaterial.HasProperty("_EmissionColor"))
            {
                // If the property is missing, originalColor stays at its default; the highlight
                // methods also skip materials without it.
                originalColor = thisMaterial.GetColor("_EmissionColor");
            }
            // Hidden until a StartSearchingTeleportingPointEvent arrives.
            thisRenderer.enabled = false;
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            EventBus.StartListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);

            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnReceiveStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<StopSearchingTeleportingPointEvent>(OnReceiveStopSearchingTeleportingPoint);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<OccupySeatEvent>(OnReceiveOccupyingSeatEvent);
            EventBus.StopListeningEvent<ReleaseSeatEvent>(OnReceiveReleasingSeatEvent);

            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnReceiveStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnReceiveStopSearchingTeleportingPoint);
        }

        #endregion Unity methods

        #region Event handlers

        protected override void OnHoverEnter()
        {
            Debug.Log("[AltatroTeleportableHint][OnHoverEnter] " + gameObject.name);
            HighlightSeat();
        }

        protected override void OnHoverExit()
        {
            Debug.Log("[AltatroTeleportableHint][OnHoverExit] " + gameObject.name);
            DehighlightSeat();
        }

        protected override void OnTeleportEnter()
        {
            Debug.Log("[AltatroTeleportableHint][OnTeleportEnter] " + gameObject.name);
            // The rotation is delayed 0.3 s rather than applied at once.
            StartCoroutine(DelayFaceTableCenter(seatDirection));
        }

        protected override void OnTeleportExit()
        {
            Debug.Log("[AltatroTeleportableHint][OnTeleportExit] " + gameObject.name);
        }

        protected override void OnLockEnter()
        {
            Debug.Log("[AltatroTeleportableHint][OnLockEnter] " + gameObject.name);
        }

        protected override void OnUnlockExit()
        {
            Debug.Log("[AltatroTeleportableHint][OnUnlockExit] " + gameObject.name);
        }

        private void OnReceiveStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            Debug.Log("[AltatroTeleportableHint][OnReceiveStartSearchingTeleportingPoint");
            isSearchingTeleportingPoint = true;
            // The hint appears only for a free seat that accepts teleports; the flag is still
            // recorded so a later release can show it.
            if (string.IsNullOrEmpty(occupiedUserId) && !canNotBeTeleportedIn)
            {
                thisRenderer.enabled = true;
            }
        }

        private void OnReceiveStopSearchingTeleportingPoint(StopSearchingTeleportingPointEvent theEvent)
        {
            Debug.Log("[AltatroTeleportableHint][OnReceiveStopSearchingTeleportingPoint");
            isSearchingTeleportingPoint = false;
            // Hidden regardless of occupancy or the canNotBeTeleportedIn setting.
            thisRenderer.enabled = false;
        }

        private void OnReceiveOccupyingSeatEvent(OccupySeatEvent theEvent)
        {
            if (theEvent.seatIndex != seatIndex)
            {
                return;
            }
            Debug.Log("[AltatroTeleportableHint][OnReceiveOccupyingSeatEvent] Seat Index: " + theEvent.seatIndex + ", User Id: " + theEvent.requestUserId);

            // The inherited flags and the local user's id decide whether OnTeleportExit runs; here
            // that override only logs.
            if (!isTeleportedEnter && !hasTeleportedExit && theEvent.requestUserId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                OnTeleportExit();
            }
            occupiedUserId = theEvent.requestUserId;
            thisRenderer.enabled = false;
            // Disabling the collider also keeps the occupied seat from being picked as a teleport
            // target.
            thisCollider.enabled = false;
        }

        private void OnReceiveReleasingSeatEvent(ReleaseSeatEvent theEvent)
        {
            if (theEvent.seatIndex != seatIndex)
            {
                return;
            }
            Debug.Log("[TeleportableSeat::OnReceiveReleasingSeatEvent] Seat Index: " + theEvent.seatIndex + ", User Id: " + theEvent.requestUserId);

            occupiedUserId = string.Empty;
            // A release re-shows the hint only while a search is active; the collider comes back
            // even when no search is running.
            if (!canNotBeTeleportedIn)
            {
                if (isSearchingTeleportingPoint)
                {
                    thisRenderer.enabled = true;
                }
                thisCollider.enabled = true;
            }
        }

        #endregion Event handlers

        #region Internal methods

        /// <summary>
        /// Channels are 0–255 values scaled to Unity's 0–1 range, for example 191/255 ≈ 0.749.
        /// </summary>
        private readonly Color highlightColor = new Color(0.0f, (191.0f/255.0f), (144.0f/255.0f));

        private void HighlightSeat()
        {
            if (thisMaterial.HasProperty("_EmissionColor"))
            {
                thisMaterial.SetColor("_EmissionColor", highlightColor);
            }
        }

        private void DehighlightSeat()
        {
            if (thisMaterial.HasProperty("_EmissionColor"))
            {
                thisMaterial.SetColor("_EmissionColor", originalColor);
            }
        }

        private IEnumerator DelayFaceTableCenter(Vector3 inSeatDirection)
        {
            yield return new WaitForSeconds(0.3f);
            FacePortal(inSeatDirection);
        }

        private void FacePortal(Vector3 inSeatDirection)
        {
            Vector3 headForward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            // Flattening to the horizontal plane keeps head pitch out of the angle.
            headForward.y = 0;

            // Calculate the angle between two vectors and calculate sign that represent turn clockwise or counter-clockwise
            float theAngle = ((Vector3.Cross(headForward, inSeatDirection).y >= 0)?1:-1) * Vector3.Angle(headForward, inSeatDirection);

            // Rotating about the head position instead of the rig origin turns the player in place
            // without shifting where they stand.
            VRSystem.instance.CameraRigRoot.transform.RotateAround(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, Vector3.up, theAngle);
        }
        #endregion Internal methods

        #region Public methods

        public void ForceSetSitDirection(Vector3 inDir)
        {
            // Takes effect on the next teleport into this seat.
            seatDirection = inDir;
        }

        #endregion Public methods
    }
}
