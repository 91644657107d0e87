using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingReloadLobbySceneState : ILoadSceneState
    {
        protected override VRMeetingScene TargetScene
        {
            get { return VRMeetingScene.LobbyScene; }
        }

        protected override VRMeetingStateEnum NextState
        {
            get
            {
                // A room to go to was already chosen: wait for it and connect, otherwise back to the lobby.
                if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                {
                    return VRMeetingStateEnum.WaitState;
                }
                return VRMeetingStateEnum.NewLobbyLandingState;
            }
        }

        public override void EnterState()
        {
            Debug.Log("[VRMeetingReloadLobbySceneState][EnterState] Load " + TargetScene);
            base.EnterState();
        }
    }
}
