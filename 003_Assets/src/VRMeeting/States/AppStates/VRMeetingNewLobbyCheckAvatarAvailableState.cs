using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Sends the user to the landing when customized avatar data exists. Any other status goes to
    /// avatar selection.
    /// </summary>
    public class VRMeetingNewLobbyCheckAvatarAvailableState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingNewLobbyCheckAvatarAvailableState][EnterState]");
            // Only the HasData status counts as having an avatar.
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus == Users.UserAvatarInfo.AvatarDataStatus.HasData)
            {
                GotoNewLobbyLandingState();
            }
            else
            {
                GotoNewLobbyAvatarSelectionState();
            }
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoNewLobbyLandingState()
        {
            Debug.Log("[VRMeetingNewLobbyCheckAvatarAvailableState][GotoNewLobbyLandingState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }

        private void GotoNewLobbyAvatarSelectionState()
        {
            Debug.Log("[VRMeetingNewLobbyCheckAvatarAvailableState][GotoNewLobbyAvatarSelectionState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyAvatarSelectionState));
        }
    }
}
