/*
 * Prepares a room visit before its scene loads. On phone and iPad UIs it limits rotation to
 * landscape, then it initializes the movie texture manager and starts loading in-meeting audio.
 * The switch to LoadRoomSceneState is not made here: GotoLoadRoomSceneState is handed to the audio
 * loader as its callback. EnterState runs the coroutine, and the coroutine never yields, so every
 * step runs inside that call.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.AnimationHandler;
using VRMeeting.SSO;
using VRMeeting.Events.NetworkEvents;
using TMPro;
using VRMeeting.Menu;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;
using OWLTracking;
using VRMeeting.Ugc;
using UnityEngine.Networking;
using Newtonsoft.Json;
using JalveVik;
using AvatarSDK.Photobooth;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLoadRoomResourceState : IState
    {
        public override void EnterState()
        {
            StartCoroutine(EnterCoroutine());
        }

        void InitMoviePlayer()
        {
            ManagerComponent<MovieTextureManager>.Instance.Init();
        }

        public override void UpdateState()
        {
        }
        public override void ExitState()
        {
        }

        void GotoLoadRoomSceneState()
        {
            // The state machine is asked to switch through an event, with the target state passed
            // as its integer value.
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LoadRoomSceneState));
        }

        System.Collections.IEnumerator EnterCoroutine()
        {
            // When the target is the personal office custom scene, this branch only logs.
            if (ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene)
            {
                Debug.Log("[VRMeetingLoadRoomResourceState][EnterCoroutine] It's going to personalSpace, no need to show camera fader");
            }

            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone ||
            VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                // Both landscape orientations are allowed and both portrait ones are blocked, so
                // AutoRotation lets the device turn only between the two landscape sides.
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                Screen.orientation = ScreenOrientation.AutoRotation;
            }

            InitMoviePlayer();

            // GotoLoadRoomSceneState runs only when the audio loader invokes it.
            VRMeetingAudioLoader.instance.LoadInMeetingAudio(GotoLoadRoomSceneState);

            yield break;
        }
    }
}
