/*
 * Loads a target scene by way of an intermediate loading scene, running the work in coroutines and
 * muting the AudioListener until the target has loaded. The first GoToScene call takes
 * LoadFromInitScene, which adds the loading scene additively and then loads the target as Single.
 * Later calls take LoadSceneAsync, which loads the loading scene in the caller's mode and frees
 * memory before loading the target. If the target can't be loaded, both paths request a redownload
 * through the asset bundle manager, reset room flags and signal a disconnection state instead of
 * invoking the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.sceneAssetBundle;

namespace CommonComponent
{
    public class SceneTransitionManager : MonoBehaviour
    {
        /// <summary>
        /// Replaced by SetTransitionEffect; starts as the no-op transition.
        /// </summary>
        private ISceneTransition sceneTransition = new NullSceneTransition();

        // Callback to start scene switching
        Action callback;

        /// <summary>
        /// Cleared on the first GoToScene call, so only that call goes through LoadFromInitScene.
        /// </summary>
        private bool isFirstLoad = true;

        private const string LOADING_SCENE_NAME = "LoadingScene";

        public void GoToScene(string sceneName, Action callback, LoadSceneMode loadSceneMode = LoadSceneMode.Single, Action inLoadingSceneLoadedCallback = null)
        {
            // Load 'Loading Scene' to prepare for 'Next Scene'
            Debug.Log($"[SceneTransitionManager]:GoToScene: {sceneName}");

            if (!isFirstLoad)
            {
                StartCoroutine(LoadSceneAsync(sceneName, callback, loadSceneMode, inLoadingSceneLoadedCallback));
            }
            else
            {
                StartCoroutine(LoadFromInitScene(sceneName, callback, inLoadingSceneLoadedCallback));
                isFirstLoad = false;
            }
        }

        IEnumerator LoadSceneAsync(string sceneName, Action callback, LoadSceneMode loadSceneMode, Action inLoadingSceneLoadedCallback = null)
        {

            // Silences all audio for the whole transition; it is restored to 1 only after the
            // target scene finishes loading.
            AudioListener.volume = 0f;


            yield return null;

            // Low background priority spends less time per frame on async loading, so the loading
            // scene keeps rendering smoothly.
            Application.backgroundLoadingPriority = ThreadPriority.Low;

            // Load LoadingScene
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(LOADING_SCENE_NAME, loadSceneMode);
            // Display LoadingScene and loaded async progress
            while (!asyncLoad.isDone)
                yield return null;


            // Exceptions from this callback are logged and swallowed, so the transition still
            // continues to the target scene.
            if (inLoadingSceneLoadedCallback != null)
            {
                try
                {
                    inLoadingSceneLoadedCallback?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError($"[SceneTransitionManager][LoadSceneAsync] Exception when executing loaded loadingScene callback, e : {e.Message}");
                }
            }


            // To show LoadingScene in 2(frames)
            yield return null;

            // Release Memory
            GC.Collect();
            // The collection and the asset unload run while the loading scene is shown, releasing
            // memory before the next scene loads.
            yield return null;

            AsyncOperation asynUnloadResource = Resources.UnloadUnusedAssets();

            while (!asynUnloadResource.isDone)
                yield return null;

            yield return null;

            // Load the next scene
            AsyncOperation asyncLoadNextScene = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);

            //C: Fallback method. This returns to the default scene in case the asset bundle fails to load. Should never reach this... ideally.
            if (asyncLoadNextScene == null)
            {
                Debug.LogError($"[SceneTransitionManager][LoadSceneAsync]:[VRMeetingScenesAssetBundleManager] LoadSceneAsync Fail : {sceneName}");
                Debug.LogError("[SceneTransitionManager][LoadSceneAsync]:[VRMeetingScenesAssetBundleManager] Re Download Error Scene");

                // Executing ReDownloadErrorScene
                ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.ReDownloadErrorScene(sceneName);

                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

                // Trigger the appropiate state
                EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeeting.VRMeetingStateEnum.RoomDisconnectionState));
                // The completion callback isn't invoked on this path.
                yield break;
            }

            while (!asyncLoadNextScene.isDone)
                yield return null;

            AudioListener.volume = 1f;

            yield return null;

            // Hide loading scene.
            callback?.Invoke();
        }

        IEnumerator LoadFromInitScene(string sceneName, Action callback, Action inLoadingSceneLoadedCallback = null)
        {
            AudioListener.volume = 0f;


            yield return null;

            Application.backgroundLoadingPriority = ThreadPriority.Low;

            // Load LoadingScene
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(LOADING_SCENE_NAME, LoadSceneMode.Additive);
            // Display LoadingScene and loaded async progress
            while (!asyncLoad.isDone)
                yield return null;


            if (inLoadingSceneLoadedCallback != null)
            {
                try
                {
                    inLoadingSceneLoadedCallback?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError($"[SceneTransitionManager][LoadSceneAsync] Exception when executing loaded loadingScene callback, e : {e.Message}");
                }
            }

            // Load the next scene
            AsyncOperation asyncLoadNextScene = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

            //C: Fallback method. This returns to the default scene in case the asset bundle fails to load. Should never reach this... ideally.
            if (asyncLoadNextScene == null)
            {
                Debug.LogError($"[SceneTransitionManager][LoadSceneAsync]:[VRMeetingScenesAssetBundleManager] LoadSceneAsync Fail : {sceneName}");
                Debug.LogError("[SceneTransitionManager][LoadSceneAsync]:[VRMeetingScenesAssetBundleManager] Re Download Error Scene");

                // Executing ReDownloadErrorScene
                ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.ReDownloadErrorScene(sceneName);

                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

                // Trigger the appropiate state
                EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeeting.VRMeetingStateEnum.RoomDisconnectionState));
                yield break;
            }

            while (!asyncLoadNextScene.isDone)
                yield return null;

            AudioListener.volume = 1f;

            yield return null;

            // Hide loading scene.
            callback?.Invoke();
        }

        public void SetTransitionEffect(SceneTransitionEffect effect)
        {
            // Any value other than CameraFade, including unknown ones, falls back to the no-op
            // transition.
            switch (effect)
            {
                default:
                case SceneTransitionEffect.None:
                    sceneTransition = new NullSceneTransition();
                    break;
                case SceneTransitionEffect.CameraFade:
                    sceneTransition = new CameraFadeSceneTransition();
                    break;
            }
        }
    }
}
