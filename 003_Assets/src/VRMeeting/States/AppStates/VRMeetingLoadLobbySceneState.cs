using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLoadLobbySceneState : ILoadSceneState
    {
        protected override VRMeetingScene TargetScene
        {
            get { return VRMeetingScene.LobbyScene; }
        }

        protected override VRMeetingStateEnum NextState
        {
            get
            {
                return VRMeetingStateEnum.WaitVrState;
            }
        }

        public override void EnterState()
        {
            Debug.Log("[VRMeetingLoadLobbySceneState][EnterState] Load " + TargetScene);
            // Logged before base.EnterState, so this line comes ahead of anything the load logs.
            base.EnterState();
        }
    }
}
