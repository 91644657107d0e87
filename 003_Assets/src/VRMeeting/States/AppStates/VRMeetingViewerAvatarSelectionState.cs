using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.ViewerMode;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingViewerAvatarSelectionState : IState
    {
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingViewerAvatarSelectionState][EnterState]");
            isStateExiting = false;
            // Listening starts before the open event is raised, so a close that follows the open
            // is not missed.
            EventBus.StartListeningEvent<ViewerModeAvatarSelectionUiCloseEvent>(OnAvatarSelectionUiClose);
            EventBus.TriggerEvent(new ViewerModeAvatarSelectionUiOpenEvent());
        }

        public override void ExitState()
        {
            isStateExiting = true;
            EventBus.StopListeningEvent<ViewerModeAvatarSelectionUiCloseEvent>(OnAvatarSelectionUiClose);
        }

        public override void UpdateState()
        {
        }

        private void OnAvatarSelectionUiClose(ViewerModeAvatarSelectionUiCloseEvent theEvent)
        {
            // A close arriving after ExitState is ignored, so NewLobbyLandingState is not
            // requested twice.
            if (isStateExiting) return;
            GotoNextState();
        }

        private void GotoNextState()
        {
            Debug.Log("[VRMeetingViewerAvatarSelectionState][GotoNextState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }
    }
}
