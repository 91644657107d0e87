using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class ViverseUnloadRoomResourceGoToPortalState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[ViverseUnloadRoomResourceGoToPortalState][EnterState]");
            // The audio loader may be absent; only UnloadUnusedAssets always runs.
            if (VRMeetingAudioLoader.instance != null)
            {
                VRMeetingAudioLoader.instance.UnloadInMeetingAudio();
            }
            // This only frees assets that are no longer referenced. It runs asynchronously and is
            // not waited for before the state change.
            Resources.UnloadUnusedAssets();
            GotoStartToLoadLofiSceneState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoStartToLoadLofiSceneState()
        {
            Debug.Log("[ViverseUnloadRoomResourceGoToPortalState][GotoStartToLoadLofiSceneState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AltatroStartToLoadLofiSceneState));
        }
    }
}
