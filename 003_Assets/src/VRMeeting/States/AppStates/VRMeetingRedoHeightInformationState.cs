using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Waits for the avatar continue click, then requests the avatar confirm state.
    /// </summary>
    public class VRMeetingRedoHeightInformationState : IState
    {
        private bool isStateExiting;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingRedoHeightInformationState][EnterState]");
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
            // A click that arrives after exit has begun must not request a second state change, so
            // the flag drops it.
            if (isStateExiting) return;
            GotoNextState();
        }

        private void GotoNextState()
        {
            Debug.Log("[VRMeetingRedoHeightInformationState][GotoNextState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AvatarConfirmState));
        }
    }
}
