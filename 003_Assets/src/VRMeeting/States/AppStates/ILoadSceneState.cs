/*
 * Loads a scene as an app state. On entry it either goes straight to the target scene or, when the
 * asset bundle manager flags an asset-bundle scene, polls each frame until that bundle is loaded
 * or has failed. Subclasses supply TargetScene and NextState. Once the scene manager calls back, a
 * change to NextState is requested and a SceneAssetBundleLoadEvent is raised. If the bundle fails,
 * the failed scene is queued for re-download, the flags for going straight to the personal office
 * are set, and the app switches to RoomDisconnectionState without loading the target.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using CommonComponent;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Events.AppEvents;
using CommonComponent.Multiplayer;
using VRMeeting.Meeting;
using VRMeeting.Events;
using VRMeeting.Personaloffice;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.JCardManagement;
using VRMeeting.Telemetry;
using VRMeeting.BroadcastingEvents;
using VRMeeting.Events.Notification;

namespace VRMeeting.States.AppStates
{
    public abstract class ILoadSceneState : IState
    {
        /// <summary>
        /// Define which scene is to be loaded.
        /// </summary>
        protected abstract VRMeetingScene TargetScene { get; }

        /// <summary>
        /// Define the state to change after the target scene is loaded.
        /// </summary>
        protected abstract VRMeetingStateEnum NextState { get; }

        public override void EnterState()
        {
            LoadScene();
            PrintQualityInfo();
        }

        public override void UpdateState() { }

        public override void ExitState() { }

        private void LoadScene()
        {
            // Asset-bundle scenes must finish loading before GoToScene is called, so this case
            // goes to the polling coroutine.
            if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsGoToAssetScene)
            {
                Debug.Log("[ILoadSceneState]:[LoadScene]:[VRMeetingScenesAssetBundleManager]: Wait Assetbundle Loading");
                StartCoroutine(dow());
            }
            else
            {
                VRMeetingSceneManager.instance.GoToScene(TargetScene, OnSceneLoaded);
            }
        }

        /// <summary>
        /// Callback from the scene manager. The state change is raised before
        /// SceneAssetBundleLoadEvent, so listeners of the second event see it after NextState has
        /// been requested.
        /// </summary>
        protected void OnSceneLoaded()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)NextState));
            EventBus.TriggerEvent(new SceneAssetBundleLoadEvent());
        }

        protected void PrintQualityInfo()
        {
            Debug.Log("Current VisualQualiy: " + QualitySettings.GetQualityLevel() + " Shadow distance: " + QualitySettings.shadowDistance);
        }

        /// <summary>
        /// Polls once per frame. The fail check sits inside the loop, so a failure ends the
        /// coroutine even though IsLoadSceneDone never turns true.
        /// </summary>
        IEnumerator dow()
        {
            while (!ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsLoadSceneDone)
            {
                if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsLoadSceneFail)
                {
                    Debug.LogErrorFormat("[ILoadSceneState]:[LoadScene]:[VRMeetingScenesAssetBundleManager]: Load Scene Fail");
                    ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.ReDownloadErrorScene(ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.LoadSceneFailSceneName);
                    VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                    EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));
                    yield break;
                }
                yield return null;
            }
            Debug.Log("[ILoadSceneState]:[LoadScene]:[VRMeetingScenesAssetBundleManager]: Go To Scene");
            VRMeetingSceneManager.instance.GoToScene(TargetScene, OnSceneLoaded);

        }
    }
}
