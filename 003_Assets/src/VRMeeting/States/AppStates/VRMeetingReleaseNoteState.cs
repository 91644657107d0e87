using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Stays until the release note confirm button is clicked, then moves on to language selection.
    /// </summary>
    public class VRMeetingReleaseNoteState : IState
    {
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingReleaseNoteState][EnterState]");
            isStateExiting = false;
            EventBus.StartListeningEvent<OnReleaseNoteConfirmedButtonClickedEvent>(OnOnReleaseNoteConfirmedButtonClickedEvent);
        }

        public override void ExitState()
        {
            isStateExiting = true;
            EventBus.StopListeningEvent<OnReleaseNoteConfirmedButtonClickedEvent>(OnOnReleaseNoteConfirmedButtonClickedEvent);
        }

        public override void UpdateState()
        {
        }

        private void OnOnReleaseNoteConfirmedButtonClickedEvent(OnReleaseNoteConfirmedButtonClickedEvent theEvent)
        {
            // Drops clicks that arrive once exit has begun, so each visit requests at most one
            // change to language selection.
            if (isStateExiting) return;
            GotoNextState();
        }

        private void GotoNextState()
        {
            Debug.Log("[VRMeetingReleaseNoteState][GotoNextState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LanguageSelectionState));
        }
    }
}
