using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Interactive calibration is skipped here. The fixed standing height of 1.75 and sitting
    /// height of 1.3 are applied before the avatar availability check is requested.
    /// </summary>
    public class VRMeetingNewLobbyCalibrationState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingNewLobbyCalibrationState][EnterState]");
            // Calibrate with the default heights until the user redoes the calibration from the lobby.
            VRMeetingAvatarManager.instance.SetHeights(1.75f, 1.3f);
            GotoNewLobbyCheckAvatarAvailableState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoNewLobbyCheckAvatarAvailableState()
        {
            Debug.Log("[VRMeetingNewLobbyCalibrationState][GotoNewLobbyCheckAvatarAvailableState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyCheckAvatarAvailableState));
        }
    }
}
