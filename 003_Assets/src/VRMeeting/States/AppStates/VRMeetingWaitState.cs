/*
 * Entry marks the wait state as visited, subscribes to the floor logo ready event, loads the
 * in-meeting prefabs and asks the logo manager to load the logo. The logo ready event is the only
 * thing here that moves the app on, to the server connection state. The avatar flags are reset on
 * entry and exit and set by the avatar download and upload callbacks.
 */
using UnityEngine;
using System.Collections;
using Multiplayer;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.AppEvents;
using CommonComponent;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingWaitState : IState
    {

        /// <summary>
        /// Starts true, so the first EnterState on this instance skips unloading the intro audio
        /// and later entries unload it.
        /// </summary>
        private bool isLogin = true;
        private bool isLogoReady;
        private bool isAvatarUploaded;
        private bool isAvatarUpdated;
        public override void EnterState()
        {
            isLogoReady = false;
            isAvatarUploaded = false;
            isAvatarUpdated = false;

            VRMeetingAppFlowSupportingData.SetStateVisited(VRMeetingStateEnum.WaitState);

            // Subscribed before LoadLogo runs, so a ready event raised during that call is still
            // caught.
            EventBus.StartListeningEvent<VRMeeting.Events.AppFlow.FloorLogoReadyEvent>(OnFloorLogoReady);
            if (isLogin) isLogin = false;
            else VRMeetingAudioLoader.instance.UnloadIntroAudio();
            
            VRMeetingPrefabManager.instance.LoadInMeetingPrefab();
            VRMeetingSceneManager.instance.LogoManager.LoadLogo();
        }

        public override void ExitState()
        {
            isLogoReady = false;
            isAvatarUploaded = false;
            isAvatarUpdated = false;
            EventBus.StopListeningEvent<VRMeeting.Events.AppFlow.FloorLogoReadyEvent>(OnFloorLogoReady);
        }

        public override void UpdateState()
        {
        }

        private IEnumerator EnterStateCoroutine()
        {
            VRMeetingAudioLoader.instance.UnloadIntroAudio();
            VRMeetingPrefabManager.instance.LoadInMeetingPrefab();
            yield return null;

            UpdateSelfAvatarProfile();
            yield return new WaitForSeconds(1.0f);

            VRMeetingSceneManager.instance.LogoManager.LoadLogo();
            EventBus.StartListeningEvent<VRMeeting.Events.AppFlow.FloorLogoReadyEvent>(OnFloorLogoReady);
        }

        private void OnFloorLogoReady(VRMeeting.Events.AppFlow.FloorLogoReadyEvent theEvent)
        {
            isLogoReady = true;
            // Changing state as soon as the logo is ready means ExitState removes this listener
            // and resets the flags.
            GotoServerConnectionState();
        }

        private void UpdateSelfAvatarProfile()
        {
            Debug.Log("[VRMeetingWaitState] UpdateSelfAvatarProfile Start");
            VRMeetingAvatarCreatorManager.instance.DownloadAvatarList(() =>
            {
                Debug.Log("[VRMeetingWaitState] UpdateSelfAvatarProfile success");
                // Both the success and the failure callback set isAvatarUpdated, so a failed
                // download still counts as finished.
                isAvatarUpdated = true;
            }, (string errorString) =>
            {
                Debug.LogError("[VRMeetingWaitState] UpdateSelfAvatarProfile failed:" + errorString);
                isAvatarUpdated = true;
            });
        }

        private void OnUpdateTempAvatarDataSuccess(string avatarKey)
        {
            Debug.Log("[VRMeetingWaitState::OnUpdateTempAvatarDataSuccess] " + avatarKey);
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus ==
                VRMeeting.Users.UserAvatarInfo.AvatarDataStatus.NoData)
            {
                // Only users without customized avatar data take the key, cut to its first six
                // characters: "ABCDEFGH" becomes "ABCDEF".
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarKey =
                    avatarKey.Substring(0, 6);
            }
            isAvatarUploaded = true;
        }

        private void OnUpdateTempAvatarDataFailed(string message)
        {
            Debug.LogError("[VRMeetingWaitState::OnUpdateTempAvatarDataFailed] " + message);
            isAvatarUploaded = true;
        }

        private void GotoServerConnectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.ServerConnectionState));
        }
    }
}
