using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLanguageSelectionState : IState
    {
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingLanguageSelectionState][EnterState]");
            // Reset on every entry because the same instance can be entered again after an earlier
            // exit.
            isStateExiting = false;
            EventBus.StartListeningEvent<LanguageSelectEvent>(OnLanguageSelectEvent);
        }

        public override void ExitState()
        {
            isStateExiting = true;
            EventBus.StopListeningEvent<LanguageSelectEvent>(OnLanguageSelectEvent);
        }

        public override void UpdateState()
        {
        }

        private void OnLanguageSelectEvent(LanguageSelectEvent theEvent)
        {
            // Drops a selection that arrives while the state is leaving, so no second WelcomeState
            // change is sent.
            if (isStateExiting) return;
            GotoNextState();
        }

        private void GotoNextState()
        {
            Debug.Log("[VRMeetingLanguageSelectionState][GotoNextState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.WelcomeState));
        }
    }
}
