/*
 * Raises the first-time-flow start event on entry and, when saved progress shows the lobby login
 * page was completed and demo mode is off, immediately requests the new-lobby landing state;
 * otherwise it stays in this state.
 */
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.States.AppStates 
{
    public class VRMeetingNewLobbyWelcomeState : CommonComponent.IState
    {
        public override void EnterState()
        {
            CommonComponent.EventBus.TriggerEvent(new FTUEStartEvent());
            if (IsStu())
            {
                GotoNewLobbyLandingState();
            }
        }

        public override void UpdateState()
        {
        }

        public override void ExitState()
        {
        }

        /// <summary>
        /// Both flags come from saved personal data: progress true with demo mode false gives true,
        /// while progress true with demo mode true gives false and keeps the state.
        /// </summary>
        private bool IsStu()
        {
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage && !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
        }

        private void GotoNewLobbyCheckCalibrationDataState()
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyCheckCalibrationDataState));
        }

        private void GotoNewLobbyLandingState()
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }
    }
}
