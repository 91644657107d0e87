using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Teleport;

namespace VRMeeting.Table
{
    // A seat of the table that the user can teleport onto; teleporting onto it asks the table to occupy the seat.
    public class TeleportableSeat : TeleportableTarget
    {
        /// <summary>
        /// Every seat receives every occupy and release event and keeps only those whose seatIndex
        /// matches this one. Two seats with the same index therefore react together.
        /// </summary>
        [SerializeField] private int seatIndex;
        [SerializeField] private Vector3 seatDirection = Vector3.forward;
        [SerializeField] private Transform seatDirTransform;
        [SerializeField] private Transform genieTransform;
        [SerializeField] private MeshRenderer seatRenderer;
        [SerializeField] private bool forceFaceDirection = true;
        // a seat the host cannot lock users to (e.g. the presenter's seat)
        [SerializeField] private bool canNotBeHostControlLocked = false;
        // a seat nobody can teleport onto (e.g. kept free inside the safe zone)
        [SerializeField] private bool canNotBeTeleportedIn = false;

        /// <summary>
        /// Empty means the seat is free. Only occupy and release events change it; teleporting onto
        /// the seat does not.
        /// </summary>
        private string occupiedUserId = string.Empty;
        private Collider thisCollider;
        private bool isSearchingTeleportingPoint;

        public int SeatIndex
        {
            get { return seatIndex; }
            set { seatIndex = value; }
        }

        // Turn the user to the table center after teleporting onto the seat.
        public bool ForceFaceDirection
        {
            get { return forceFaceDirection; }
            set { forceFaceDirection = value; }
        }

        public string OccupiedUserId
        {
            get { return occupiedUserId; }
        }

        public bool CanNotBeHostControlLocked
        {
            get { return canNotBeHostControlLocked; }
        }

        public bool CanNotBeTeleportedIn
        {
            get { return canNotBeTeleportedIn; }
        }

        /// <summary>
        /// When the user data is not loaded, the self id is empty, so any occupied seat counts as
        /// taken by others.
        /// </summary>
        public bool IsOccupiedByOthers
        {
            get { return !string.IsNullOrEmpty(occupiedUserId) && occupiedUserId != GetSelfUserId(); }
        }

        /// <summary>
        /// seatDirTransform, when set, takes precedence over the serialized seatDirection.
        /// </summary>
        public Vector3 SeatDirection
        {
            get { return (null != seatDirTransform) ? seatDirTransform.forward : seatDirection; }
        }

        // Where the guide shows up for a seated user: in front of the seat.
        public Vector3 GeniePosition
        {
            // Fallback example: a seat at (0, 0, 0) facing +z with no genieTransform gives (0, 1,
            // 0.5).
            get { return (null != genieTransform) ? genieTransform.position : transform.position + SeatDirection.normalized * 0.5f + Vector3.up; }
        }

        /// <summary>
        /// The seat marker starts hidden. It shows only while a teleport point is being searched
        /// and the seat is free.
        /// </summary>
        private void Awake()
        {
            thisCollider = GetComponent<Collider>();
            if (null == seatRenderer)
            {
                seatRenderer = GetComponent<MeshRenderer>();
            }
            SetSeatVisible(false);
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

        /// <summary>
        /// This only requests the seat. The seat counts as occupied only when an OccupySeatEvent
        /// for this index comes back.
        /// </summary>
        protected override void OnTeleportEnter()
        {
            Debug.Log("[TeleportableSeat::OnTeleportEnter] Seat Index: " + seatIndex);
            TableDevice.CurrentTeleportedEnterSeat = this;
            EventBus.TriggerEvent(new RequestTeleportEnterSeatEvent(GetSelfUserId(), seatIndex, SeatDirection));
            if (forceFaceDirection)
            {
                StartCoroutine(DelayFaceDirection(SeatDirection));
            }
        }

        protected override void OnTeleportExit()
        {
            Debug.Log("[TeleportableSeat::OnTeleportExit] Seat Index: " + seatIndex);
            // Only clears the global if it still points here, so leaving this seat after entering
            // another does not wipe the newer one.
            if (TableDevice.CurrentTeleportedEnterSeat == this)
            {
                TableDevice.CurrentTeleportedEnterSeat = null;
            }
            EventBus.TriggerEvent(new RequestTeleportExitSeatEvent(GetSelfUserId(), seatIndex));
        }

        private void OnReceiveOccupyingSeatEvent(OccupySeatEvent theEvent)
        {
            if (theEvent.seatIndex != seatIndex)
            {
                return;
            }
            Debug.Log("[TeleportableSeat::OnReceiveOccupyingSeatEvent] Seat Index: " + theEvent.seatIndex + ", User Id: " + theEvent.requestUserId);

            // Any user occupying the seat takes it out of teleport targeting: the marker is hidden
            // and the collider disabled until a release event.
            occupiedUserId = theEvent.requestUserId;
            if (theEvent.requestUserId == GetSelfUserId())
            {
                // Only the local user's own occupation becomes CurrentOccupiedSeat.
                TableDevice.CurrentOccupiedSeat = this;
            }
            SetSeatVisible(false);
            if (null != thisCollider)
            {
                thisCollider.enabled = false;
            }
        }

        private void OnReceiveReleasingSeatEvent(ReleaseSeatEvent theEvent)
        {
            if (theEvent.seatIndex != seatIndex)
            {
                return;
            }
            Debug.Log("[TeleportableSeat::OnReceiveReleasingSeatEvent] Seat Index: " + theEvent.seatIndex + ", User Id: " + theEvent.requestUserId);

            occupiedUserId = string.Empty;
            // The global is cleared only if it points to this seat.
            if (TableDevice.CurrentOccupiedSeat == this)
            {
                TableDevice.CurrentOccupiedSeat = null;
            }
            // The marker comes back only if a teleport search is running right now.
            SetSeatVisible(isSearchingTeleportingPoint);
            if (null != thisCollider)
            {
                thisCollider.enabled = true;
            }
        }

        private void OnReceiveStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            isSearchingTeleportingPoint = true;
            // Occupied seats stay hidden for the whole search.
            SetSeatVisible(string.IsNullOrEmpty(occupiedUserId));
        }

        private void OnReceiveStopSearchingTeleportingPoint(StopSearchingTeleportingPointEvent theEvent)
        {
            isSearchingTeleportingPoint = false;
            SetSeatVisible(false);
        }

        private void SetSeatVisible(bool inVisible)
        {
            if (null != seatRenderer)
            {
                seatRenderer.enabled = inVisible;
            }
        }

        /// <summary>
        /// Turns the rig around the head's position so the flattened head forward lines up with the
        /// seat direction. The turn is applied 0.3 s after the request, using the head pose at that
        /// moment.
        /// </summary>
        private IEnumerator DelayFaceDirection(Vector3 inSeatDirection)
        {
            yield return new WaitForSeconds(0.3f);
            if (null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.CameraRigRoot)
            {
                yield break;
            }
            Transform tempHead = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 tempHeadForward = tempHead.forward;
            // Both vectors are flattened so that only the yaw changes.
            tempHeadForward.y = 0;
            inSeatDirection.y = 0;

            // signed angle around the up axis, clockwise positive
            float tempAngle = ((Vector3.Cross(tempHeadForward, inSeatDirection).y >= 0) ? 1 : -1) * Vector3.Angle(tempHeadForward, inSeatDirection);
            // Example: head forward (0, 0, 1) and seat direction (1, 0, 0) give a cross product y
            // of 1 and an angle of +90. Rotating about up by +90 brings the forward vector onto
            // the seat direction.
            VRSystem.instance.CameraRigRoot.transform.RotateAround(tempHead.position, Vector3.up, tempAngle);
        }

        /// <summary>
        /// Returns an empty string while the user data or the profile of the local user is not
        /// available.
        /// </summary>
        private static string GetSelfUserId()
        {
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me)
            {
                return VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            return string.Empty;
        }
    }
}
