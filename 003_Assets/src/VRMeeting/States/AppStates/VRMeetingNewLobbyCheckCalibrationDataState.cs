using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Uses the saved standing and sitting heights when both are present, and calibrates otherwise.
    /// </summary>
    public class VRMeetingNewLobbyCheckCalibrationDataState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingNewLobbyCheckCalibrationDataState][EnterState]");
            // Non-VR mode has no saved headset heights to use. It applies the fixed 1.75 / 1.3
            // pair and skips calibration.
            if (VRSystem.instance.IsNonVRMode)
            {
                VRMeetingAvatarManager.instance.SetHeights(1.75f, 1.3f);
                GotoNewLobbyCheckAvatarAvailableState();
                return;
            }

            var personalData = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData;
            float standingHmdHeight = personalData.standingHeight;
            float sittingHmdHeight = personalData.sittingHeight;

            // A negative value is treated as missing, and either one missing sends the user to
            // calibration. A height of zero counts as present.
            if (standingHmdHeight < 0 || sittingHmdHeight < 0)
            {
                GotoNewLobbyCalibrationState();
            }
            else
            {
                VRMeetingAvatarManager.instance.SetHeights(standingHmdHeight, sittingHmdHeight);
                GotoNewLobbyCheckAvatarAvailableState();
            }
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoNewLobbyCalibrationState()
        {
            Debug.Log("[VRMeetingNewLobbyCheckCalibrationDataState][GotoNewLobbyCalibrationState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyCalibrationState));
        }

        private void GotoNewLobbyCheckAvatarAvailableState()
        {
            Debug.Log("[VRMeetingNewLobbyCheckCalibrationDataState][GotoNewLobbyCheckAvatarAvailableState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyCheckAvatarAvailableState));
        }
    }
}
