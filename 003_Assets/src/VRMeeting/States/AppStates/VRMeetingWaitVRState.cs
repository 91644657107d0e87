/*
 * Entry resets the delay counters, closes any leftover device message menu and at once asks for
 * the wait login state. Exit makes sure a teleporter exists in the scene.
 */
using UnityEngine;
using VRMeeting.Session;
using VRMeeting.Events.AppEvents;
using VRMeeting.Menu;
using CommonComponent;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingWaitVRState : IState
    {
        private const float delayTime = 2.00f;
        private const float delayShowingMessageTime = 4.00f;
        private float curDelayTime = 0.00f;
        private float curDelayShowingMessageTime = 0.00f;
        /// <summary>
        /// Held so CloseWaitVRMessageMenu can close and destroy the menu that OpenWaitVRMessageMenu
        /// created.
        /// </summary>
        private FtueMessageMenuController messageMenuController;

        public override void EnterState()
        {
            curDelayTime = 0;
            curDelayShowingMessageTime = 0;
            CloseWaitVRMessageMenu();
            // The state change is requested during entry itself, so this state passes straight on
            // to the wait login state.
            GotoNextState();
        }

        public override void ExitState()
        {
            EnableTeleport();
        }

        public override void UpdateState()
        {
        }

        private void OpenWaitVRMessageMenu()
        {
            // Open message menu
            GameObject messageMenu = Object.Instantiate(
                        VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.ftueMessageMenuPrefab,
                        new Vector3(0, 0, -2.827f), Quaternion.Euler(new Vector3(0, 180, 0)));
            messageMenuController = messageMenu.GetComponent<FtueMessageMenuController>();
            // The title is blanked and the body is set from a localization key before the menu
            // opens.
            messageMenuController.SetTitle(string.Empty);
            messageMenuController.SetMessageByLocalizationKey("STRING_MessageMenu_Message01_DeviceReady");
            messageMenuController.Open();
        }

        private void CloseWaitVRMessageMenu()
        {
            // Unity's bool check on the component is false both when none was made and when its
            // object was already destroyed.
            if (messageMenuController)
            {
                messageMenuController.Close();
                Object.Destroy(messageMenuController.gameObject);
            }


        }

        private bool IsVRReady()
        {
            return VRSystem.instance.IsDeviceReady();
        }

        private void EnableTeleport()
        {
            // Enable teleport
            if (FindObjectOfType<VRMeeting.Teleport.Teleporter>() == null)
            {
                Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MovingToolPrefabsCategory.teleporterPrefab);
            }
        }

        private void GotoNextState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitLoginState));
        }
    }
}
