using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingHeightInformationState : IState
    {
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingHeightInformationState][EnterState]");
            isStateExiting = false;
            EventBus.StartListeningEvent<AvatarContinueClickEvent>(OnAvatarContinueClickEvent);
        }

        public override void ExitState()
        {
            isStateExiting = true;
            EventBus.StopListeningEvent<AvatarContinueClickEvent>(OnAvatarContinueClickEvent);
        }

        public override void UpdateState()
        {
        }

        private void OnAvatarContinueClickEvent(AvatarContinueClickEvent theEvent)
        {
            if (isStateExiting) return;

            // Edited from the new lobby: go back to it, otherwise go on with the avatar setup.
            if (VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.NewLobbyLandingState))
            {
                GotoNewLobbyLandingState();
            }
            else
            {
                GotoPoseSelectionState();
            }
        }

        private void GotoNewLobbyLandingState()
        {
            Debug.Log("[VRMeetingHeightInformationState][GotoNewLobbyLandingState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }

        private void GotoPoseSelectionState()
        {
            Debug.Log("[VRMeetingHeightInformationState][GotoPoseSelectionState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.PoseSelectionState));
        }
    }
}
