using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingReturnTellemexLoginState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingReturnTellemexLoginState][EnterState]");
            // Cleared before the change is requested, so the login scene state starts without the
            // previous session's data.
            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            GotoLoadUserLoginSceneState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoLoadUserLoginSceneState()
        {
            Debug.Log("[VRMeetingReturnTellemexLoginState][GotoLoadUserLoginSceneState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LoadUserLoginSceneState));
        }
    }
}
