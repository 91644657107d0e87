using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingUnloadRoomResourceState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingUnloadRoomResourceState][EnterState]");
            // The audio loader may not exist; in that case the audio unload is skipped.
            if (VRMeetingAudioLoader.instance != null)
            {
                VRMeetingAudioLoader.instance.UnloadInMeetingAudio();
            }
            // Runs after the audio unload so assets that unload released can be freed in this
            // pass.
            Resources.UnloadUnusedAssets();
            // Leaves straight from EnterState; this state never waits for input.
            GotoDetermineNextRoomState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoDetermineNextRoomState()
        {
            Debug.Log("[VRMeetingUnloadRoomResourceState][GotoDetermineNextRoomState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.DetermineNextRoomState));
        }
    }
}
