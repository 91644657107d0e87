using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLoadCommonResourceState : IState
    {
        private bool isWholeAppAudioLoaded;
        private bool isIntroAudioLoaded;
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingLoadCommonResourceState][EnterState]");
            isStateExiting = false;
            isWholeAppAudioLoaded = false;
            isIntroAudioLoaded = false;

            // With no loader, both flags are set true here, so UpdateState moves on at its next
            // poll.
            if (VRMeetingAudioLoader.instance == null)
            {
                Debug.LogWarning("[VRMeetingLoadCommonResourceState][EnterState] No audio loader in scene, skip loading audio.");
                isWholeAppAudioLoaded = true;
                isIntroAudioLoaded = true;
                return;
            }

            // The two loads can finish in either order; UpdateState waits until both flags are
            // true.
            VRMeetingAudioLoader.instance.LoadWholeAppAudio(() => { isWholeAppAudioLoaded = true; });
            VRMeetingAudioLoader.instance.LoadIntroAudio(() => { isIntroAudioLoaded = true; });
        }

        public override void ExitState()
        {
            isStateExiting = true;
        }

        public override void UpdateState()
        {
            if (isStateExiting) return;

            if (isWholeAppAudioLoaded && isIntroAudioLoaded)
            {
                // Set before the change so later UpdateState calls never trigger the transition
                // twice.
                isStateExiting = true;
                GotoSelectVRNonVRModeState();
            }
        }

        private void GotoSelectVRNonVRModeState()
        {
            Debug.Log("[VRMeetingLoadCommonResourceState][GotoSelectVRNonVRModeState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.SelectVRNonVRModeState));
        }
    }
}
