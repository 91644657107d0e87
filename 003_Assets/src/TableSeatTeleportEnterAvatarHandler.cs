/*
 * Turns the local player toward a table's center after a teleport-to-seat request for this user,
 * without moving the rig. After the user id check it waits 0.4 seconds in a coroutine. It then
 * applies the same signed-angle turn as TableSeatAvatarHandler, raising the turn event before
 * rotating the rig around the head.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.TeleportEvents;

public class TableSeatTeleportEnterAvatarHandler : MonoBehaviour
{
    private void OnEnable()
    {
        EventBus.StartListeningEvent<RequestTeleportEnterSeatEvent>(OnReceiveLockToSeatEvent);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<RequestTeleportEnterSeatEvent>(OnReceiveLockToSeatEvent);
    }

    private void OnReceiveLockToSeatEvent(RequestTeleportEnterSeatEvent theEvent)
    {
        string myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        // Requests from other users are ignored.
        if (theEvent.requestUserId != myUserId)
        {
            return;
        }
        // The coroutine runs on this component, so deactivating its game object during the wait
        // cancels the pending turn.
        StartCoroutine(DelayFaceTableCenter(theEvent.seatDirection));
    }

    IEnumerator DelayFaceTableCenter(Vector3 seatDirection)
    {
        // The head's facing is read after the wait, so the turn uses the pose 0.4 seconds after
        // the request.
        yield return new WaitForSeconds(0.4f);
        FaceTableCenter(seatDirection);
    }

    private void FaceTableCenter(Vector3 seatDirection)
    {
        Vector3 headFacingDirection = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
        headFacingDirection.y = 0;

        float angle = Vector3.Angle(headFacingDirection, seatDirection);
        Vector3 cross = Vector3.Cross(headFacingDirection, seatDirection);
        // Seat direction -X while facing +Z gives cross (0,-1,0), so dir is -1 and the total is
        // -90.
        float dir = cross.y >= 0 ? 1 : -1;
        float totalAngle = dir * angle;

        EventBus.TriggerEvent(new StartLockToSeatTeleportingEvent(totalAngle));
        VRSystem.instance.CameraRigRoot.transform.RotateAround(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, Vector3.up, totalAngle);
    }
}
