using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingNewLobbyForceUpdateAvatarState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingNewLobbyForceUpdateAvatarState][EnterState]");
            GotoNewLobbyAvatarSelectionState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoNewLobbyAvatarSelectionState()
        {
            Debug.Log("[VRMeetingNewLobbyForceUpdateAvatarState][GotoNewLobbyAvatarSelectionState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyAvatarSelectionState));
        }
    }
}
