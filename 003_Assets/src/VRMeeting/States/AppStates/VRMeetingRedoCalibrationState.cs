using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Pass-through state: entering it immediately requests the calibration state, so there are no
    /// listeners or work to undo on exit.
    /// </summary>
    public class VRMeetingRedoCalibrationState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingRedoCalibrationState][EnterState]");
            GotoCalibrationState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoCalibrationState()
        {
            Debug.Log("[VRMeetingRedoCalibrationState][GotoCalibrationState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.CalibrationState));
        }
    }
}
