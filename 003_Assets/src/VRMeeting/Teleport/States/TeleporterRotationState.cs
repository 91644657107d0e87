using CommonComponent;
using VRMeeting.Events.TeleportEvents;
using UnityEngine;

namespace VRMeeting.Teleport.States
{
    // Turns the user around the head by the requested angle, then goes back to idle.
    [RequireComponent(typeof(Teleporter))]
    public class TeleporterRotationState : IState
    {
        Teleporter teleporter;

        void Awake()
        {
            teleporter = GetComponent<Teleporter>();
        }

        public override void EnterState()
        {
            if (null != VRSystem.instance && null != VRSystem.instance.CameraRigRoot)
            {
                Transform tempRig = VRSystem.instance.CameraRigRoot.transform;
                // The pivot is the head position when the HMD head object exists, and the rig
                // origin otherwise, so a turn keeps the user's head in place instead of swinging
                // it around the rig centre.
                Vector3 tempPivot = (null != VRSystem.instance.HmdManager && null != VRSystem.instance.HmdManager.CameraHeadObj) ?
                    VRSystem.instance.HmdManager.CameraHeadObj.transform.position : tempRig.position;
                tempRig.RotateAround(tempPivot, Vector3.up, teleporter.NextRotationAngle);
            }
            else
            {
                Debug.LogError("[TeleporterRotationState][EnterState] No camera rig");
            }
            // This runs even when no rig was found, so listeners always get the stop event and the
            // state always falls back to idle.
            EventBus.TriggerEvent(new StopTeleportingEvent(true));
            teleporter.SetState((int)TeleporterStateID.TELEPORTER_IDLE_STATE);
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }
    }
}
