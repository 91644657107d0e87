using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLoadLogoSceneState : ILoadSceneState
    {
        protected override VRMeetingScene TargetScene
        {
            get { return VRMeetingScene.LogoScene; }
        }

        protected override VRMeetingStateEnum NextState
        {
            get
            {
                return VRMeetingStateEnum.LogoState;
            }
        }

        public override void EnterState()
        {
            Debug.Log("[VRMeetingLoadLogoSceneState][EnterState] Load " + TargetScene);
            // Logged before base.EnterState, so this line comes ahead of anything the load logs.
            base.EnterState();
        }
    }
}
