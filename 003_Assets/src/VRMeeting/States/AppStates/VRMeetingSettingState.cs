using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Waits for the settings back button, then requests a return to WaitLoginState.
    /// </summary>
    public class VRMeetingSettingState : IState
    {
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingSettingState][EnterState]");
            isStateExiting = false;
            EventBus.StartListeningEvent<LoginSettingBackBtnClickEvent>(OnLoginSettingBackBtnClickEvent);
        }

        public override void ExitState()
        {
            isStateExiting = true;
            EventBus.StopListeningEvent<LoginSettingBackBtnClickEvent>(OnLoginSettingBackBtnClickEvent);
        }

        public override void UpdateState()
        {
        }

        private void OnLoginSettingBackBtnClickEvent(LoginSettingBackBtnClickEvent theEvent)
        {
            // A click delivered after ExitState began is dropped, so a late event cannot request a
            // second state change.
            if (isStateExiting) return;
            GotoNextState();
        }

        private void GotoNextState()
        {
            Debug.Log("[VRMeetingSettingState][GotoNextState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.WaitLoginState));
        }
    }
}
