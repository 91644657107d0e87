/*
 * Acts as an app state that, on entry, at once asks for a switch to the server connection state by
 * raising a StateToChangeEvent on the EventBus; exit and update do nothing. Its private helpers
 * can spawn the portal menu, find or create a teleporter and destroy it, check saved progress and
 * settings, and show or remove teleport hints on both controllers.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Teleport;
using VRMeeting.Users;
using VRMeeting.Tutorial;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingPortalState : IState
    {
        /// <summary>
        /// Holds the teleporter that EnableTeleport found or created, so DisableTeleport destroys
        /// that same object; it stays null until EnableTeleport runs.
        /// </summary>
        private GameObject teleporterObject;

        public override void EnterState()
        {
            GotoServerConnectionState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void OpenPortalMenu()
        {
            GameObject.Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.portalMenuPrefab,
                            new Vector3(0f, 0f, -2.827f),
                            Quaternion.Euler(new Vector3(0f, 180f, 0f)));
        }

        private void EnableTeleport()
        {
            // A teleporter already in the scene is reused; the prefab is spawned only when none is
            // found, so two are not created.
            Teleporter teleporterInScene = GameObject.FindObjectOfType<Teleporter>();
            if (null == teleporterInScene)
            {
                teleporterObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MovingToolPrefabsCategory.teleporterPrefab);
                return;
            }

            teleporterObject = teleporterInScene.gameObject;
        }

        private void DisableTeleport()
        {
            GameObject.Destroy(teleporterObject);
        }

        private bool IsSecondTimeUser()
        {
            // True only when the lobby login page progress flag is set and neither
            // always-show-tutorial nor demo mode is on.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage &&
                   !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.alwaysShowTutorial &&
                   !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
        }

        private void ShowCalloutHint()
        {
            string teleportText = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_CallOutHint_Teleport");

            // Each controller's hint is initialized before it is shown, and both get the same
            // localized text on the touch pad.
            VRSystem.instance.LeftControllerManager.InitControllerCalloutHint<Events.ControllerHint.VrMeetingControllerHint>(true);
            VRSystem.instance.LeftControllerManager.CalloutHint.ShowCalloutHint(ButtonId.TOUCH_PAD, teleportText);

            VRSystem.instance.RightControllerManager.InitControllerCalloutHint<Events.ControllerHint.VrMeetingControllerHint>(true);
            VRSystem.instance.RightControllerManager.CalloutHint.ShowCalloutHint(ButtonId.TOUCH_PAD, teleportText);
        }

        private void HideCalloutHint()
        {
            VRSystem.instance.LeftControllerManager.CalloutHint.DestroyCalloutHint(ButtonId.TOUCH_PAD);
            VRSystem.instance.RightControllerManager.CalloutHint.DestroyCalloutHint(ButtonId.TOUCH_PAD);
        }

        private void GotoServerConnectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.ServerConnectionState));
        }
    }
}
