using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.NewLobby;

namespace VRMeeting.States.AppStates
{
    // The new lobby's avatar creator: opened from the landing's avatar creator button; saving or cancelling goes back to the landing.
    public class VRMeetingNewLobbyForceUpdateAvatarState : IState
    {
        private NewLobbyAvatarCreatorMenuController avatarCreatorMenuController;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingNewLobbyForceUpdateAvatarState][EnterState]");
            GameObject avatarCreatorMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance.NewLobbyMenuPrefabsCategory.avatarCreatorMenuPrefab);
            avatarCreatorMenu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            avatarCreatorMenu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
            avatarCreatorMenuController = avatarCreatorMenu.GetComponent<NewLobbyAvatarCreatorMenuController>();
            // The menu calls GotoNewLobbyLandingState when it finishes. This state requests no
            // other change itself.
            avatarCreatorMenuController.InitAvatarData(GotoNewLobbyLandingState);
        }

        public override void ExitState()
        {
            // The menu is destroyed on every exit. Resetting the field to null stops a repeated
            // ExitState from destroying it twice.
            if (avatarCreatorMenuController != null)
            {
                GameObject.Destroy(avatarCreatorMenuController.gameObject);
                avatarCreatorMenuController = null;
            }
        }

        public override void UpdateState()
        {
        }

        private void GotoNewLobbyLandingState()
        {
            Debug.Log("[VRMeetingNewLobbyForceUpdateAvatarState][GotoNewLobbyLandingState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }
    }
}
