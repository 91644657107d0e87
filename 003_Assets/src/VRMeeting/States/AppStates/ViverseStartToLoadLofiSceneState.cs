using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Names the portal scene and the state after it. The loading itself is left to
    /// ILoadSceneState.
    /// </summary>
    public class ViverseStartToLoadLofiSceneState : ILoadSceneState
    {
        protected override VRMeetingScene TargetScene
        {
            get { return VRMeetingScene.AltatroPortalScene; }
        }

        protected override VRMeetingStateEnum NextState
        {
            get
            {
                return VRMeetingStateEnum.PortalState;
            }
        }

        public override void EnterState()
        {
            Debug.Log("[ViverseStartToLoadLofiSceneState][EnterState] Load " + TargetScene);
            base.EnterState();
        }
    }
}
