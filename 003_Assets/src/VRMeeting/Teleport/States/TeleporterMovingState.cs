using CommonComponent;
using VRMeeting.Events.TeleportEvents;
using UnityEngine;

namespace VRMeeting.Teleport.States
{
    // Moves the camera rig so that the user stands on the teleport target, then goes back to idle.
    [RequireComponent(typeof(Teleporter))]
    public class TeleporterMovingState : IState
    {
        Teleporter teleporter;

        void Awake()
        {
            teleporter = GetComponent<Teleporter>();
        }

        public override void EnterState()
        {
            MoveCameraRig(teleporter.NextTargetPosition, teleporter.NextTargetDirection);
            EventBus.TriggerEvent(new StopTeleportingEvent(false));
            // The move happens at once, so this state lasts no frames.
            teleporter.SetState((int)TeleporterStateID.TELEPORTER_IDLE_STATE);
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void MoveCameraRig(Vector3 inTargetPosition, Vector3 inTargetDirection)
        {
            if (null == VRSystem.instance || null == VRSystem.instance.CameraRigRoot)
            {
                Debug.LogError("[TeleporterMovingState][MoveCameraRig] No camera rig");
                return;
            }
            Transform tempRig = VRSystem.instance.CameraRigRoot.transform;
            Transform tempHead = (null != VRSystem.instance.HmdManager && null != VRSystem.instance.HmdManager.CameraHeadObj) ?
                VRSystem.instance.HmdManager.CameraHeadObj.transform : tempRig;

            // turn first, around the head, so that the user looks along the target direction
            inTargetDirection.y = 0;
            // A vertical or zero target direction flattens to nearly nothing and leaves the
            // heading unchanged.
            if (inTargetDirection.sqrMagnitude > 0.0001f)
            {
                Vector3 tempHeadForward = tempHead.forward;
                tempHeadForward.y = 0;
                // Vector3.Angle is unsigned (0 to 180), so the sign comes from the cross product's
                // y. Example: head forward (0,0,1), target (1,0,0) gives cross y = 1, so +90
                // degrees.
                float tempAngle = ((Vector3.Cross(tempHeadForward, inTargetDirection).y >= 0) ? 1 : -1) * Vector3.Angle(tempHeadForward, inTargetDirection);
                // Turning around the head keeps it in place, so the offset below is measured after
                // the turn.
                tempRig.RotateAround(tempHead.position, Vector3.up, tempAngle);
            }

            // the head keeps its height above the rig; the rig stands on the target
            Vector3 tempHeadOffset = tempHead.position - tempRig.position;
            tempHeadOffset.y = 0;
            // Only the horizontal offset is removed, so the head lands over the target and the rig
            // takes the target's height.
            tempRig.position = inTargetPosition - tempHeadOffset;
            Debug.Log("[TeleporterMovingState][MoveCameraRig] Camera rig moved to " + tempRig.position);
        }
    }
}
