using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingReloadLobbySceneState : ILoadSceneState
    {
        /// <summary>
        /// Always the lobby scene; only the state that follows it varies.
        /// </summary>
        protected override VRMeetingScene TargetScene
        {
            get { return VRMeetingScene.LobbyScene; }
        }

        protected override VRMeetingStateEnum NextState
        {
            // The getter runs each time NextState is read, so it uses the session data of that
            // moment. Each null check guards the next member access, and a missing session or file
            // room falls through to the login choice.
            get
            {
                // A room to go to was already joined: wait for it and connect.
                if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null
                    && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.success)
                {
                    return VRMeetingStateEnum.WaitState;
                }
                // The lobby the app signed in to: the new lobby's landing, or the room login of the lobby scene.
                return ExtendArgumentUtils.IsContainArgument(ExtendArgument.NewLobby) ? VRMeetingStateEnum.NewLobbyLandingState : VRMeetingStateEnum.WaitLoginState;
            }
        }

        public override void EnterState()
        {
            Debug.Log("[VRMeetingReloadLobbySceneState][EnterState] Load " + TargetScene);
            base.EnterState();
        }
    }
}
