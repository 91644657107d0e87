/*
 * Moves and turns the local player's camera rig into a seat when a lock-to-seat event names this
 * user. Events for other user ids are dropped. The rig is first shifted so the head lands over the
 * seat position. It is then rotated around the head so the horizontal gaze lines up with the seat
 * direction, and the turn angle is raised on the event bus before the rotation.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.TeleportEvents;

public class TableSeatAvatarHandler : MonoBehaviour
{
    private void OnEnable()
    {
        EventBus.StartListeningEvent<LockToSeatEvent>(OnReceiveLockToSeatEvent);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<LockToSeatEvent>(OnReceiveLockToSeatEvent);
    }

    private void OnReceiveLockToSeatEvent(LockToSeatEvent theEvent)
    {
        // Comparing the event's user id with the local profile id keeps other users' requests from
        // moving this rig.
        string myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        if (theEvent.requestUserId != myUserId)
        {
            return;
        }
        // Moving before turning matters because the turn pivots on the head, which must already be
        // over the seat.
        ForceMoveToSeat(theEvent.seatPosition);
        FaceTableCenter(theEvent.seatDirection);
    }

    private void FaceTableCenter(Vector3 seatDirection)
    {
        Vector3 headFacingDirection = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
        // Zeroing y keeps head pitch out of the angle, so only the horizontal heading counts.
        headFacingDirection.y = 0;

        float angle = Vector3.Angle(headFacingDirection, seatDirection);
        Vector3 cross = Vector3.Cross(headFacingDirection, seatDirection);
        // Vector3.Angle is unsigned (0 to 180), so the sign of cross.y picks the turn side; facing
        // +Z with seat direction +X gives angle 90, cross (0,1,0), total +90.
        float dir = cross.y >= 0 ? 1 : -1;
        float totalAngle = dir * angle;

        EventBus.TriggerEvent(new StartLockToSeatTeleportingEvent(totalAngle));
        VRSystem.instance.CameraRigRoot.transform.RotateAround(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, Vector3.up, totalAngle);
    }

    private void ForceMoveToSeat(Vector3 seatPosition)
    {
        Vector3 headPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
        // Using the rig's height makes diff.y move the rig base to the seat's y, while the head
        // lands on the seat's x and z.
        headPosition.y = VRSystem.instance.CameraRigRoot.transform.position.y;    // Keep y axis the same
        Vector3 diff = seatPosition - headPosition;
        VRSystem.instance.CameraRigRoot.transform.position += diff;
    }
}
