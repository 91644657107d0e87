/*
 * Shows a progress panel while a scene's asset bundle downloads. A visible event names the scene,
 * shows or hides the panel, and starts a coroutine that polls the bundle manager every 0.1 seconds
 * and sends the percentage to the view. Polling continues until the download stops or reaches 100.
 * When the coroutine finishes, or a matching download-result event arrives, HideAndResetParameter
 * hides the panel, clears the target key and stops polling. targetSceneKey is the shared state: it
 * blocks repeat requests for the same scene and is the key that result events are matched against.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.sceneAssetBundle;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonSceneAssetDownloadController : MonoBehaviour
    {
        [SerializeField] private ViewerCommonSceneAssetDownloadView sceneAssetDownloadView;
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Canvas uiCanvas;
        [SerializeField] private CanvasScaler uiCanvasScaler;

        /// <summary>
        /// Handle of the running poll, kept so that a new request or a reset can stop it; null
        /// while no poll runs.
        /// </summary>
        private Coroutine checkSceneAssetDownloadCoroutine;
        /// <summary>
        /// Scene currently tracked; an empty string means idle.
        /// </summary>
        private string targetSceneKey = "";
        private bool isDownloading = false;
        /// <summary>
        /// A single cached wait object, reused by every poll instead of allocating a new one on
        /// each pass.
        /// </summary>
        private WaitForSeconds checkSceneAssetDownloadInterval = new WaitForSeconds(0.1f);

        private void Awake()
        {
        }

        private void OnEnable()
        {
            ChangeLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<PortalSceneAssetDownloadUiVisibleEvent>(OnPortalSceneAssetDownloadUiVisibleEvent);
            EventBus.StartListeningEvent<SceneAssetDownloadResultEvent>(OnSceneAssetDownloadResultEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<PortalSceneAssetDownloadUiVisibleEvent>(OnPortalSceneAssetDownloadUiVisibleEvent);
            EventBus.StopListeningEvent<SceneAssetDownloadResultEvent>(OnSceneAssetDownloadResultEvent);
        }

        private void ChangeLanguage()
        {
            if (sceneAssetDownloadView != null)
            {
                sceneAssetDownloadView.ChangeLanguage();
            }
        }

        public void SetCanvasRenderCamera(Camera theCamera)
        {
            if (uiCanvas != null)
            {
                uiCanvas.worldCamera = theCamera;
            }
        }

        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }

        public bool IsUiVisible()
        {
            if (uiRoot != null)
            {
                return uiRoot.activeSelf;
            }

            return false;
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }

        private void OnPortalSceneAssetDownloadUiVisibleEvent(PortalSceneAssetDownloadUiVisibleEvent theEvent)
        {
            Debug.Log($"[{nameof(ViewerCommonSceneAssetDownloadController)}::{nameof(OnPortalSceneAssetDownloadUiVisibleEvent)}] visible:{theEvent.isVisible}, key:{theEvent.sceneKey}");

            if (VRMeetingScenesAssetBundleManager.Instance == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(theEvent.sceneKey))
            {
                return;
            }

            // A second request for the scene already tracked is dropped whatever its isVisible
            // value, so it neither restarts polling nor hides the panel. Only a result event or
            // the end of polling clears the key.
            if (targetSceneKey == theEvent.sceneKey)
            {
                Debug.Log($"[{nameof(ViewerCommonSceneAssetDownloadController)}::{nameof(OnPortalSceneAssetDownloadUiVisibleEvent)}] This scene is downloading.");
                return;
            }

            if (theEvent.isVisible)
            {
                ChangeLanguage();
            }

            // Runs for hide requests too. The panel is hidden, but the key is still stored and
            // polling still starts, and polling ends once the manager stops reporting a download.
            SetUiVisible(theEvent.isVisible);
            targetSceneKey = theEvent.sceneKey;

            // Stops polling for any earlier scene before starting on the new one, so only one poll
            // runs at a time.
            if (checkSceneAssetDownloadCoroutine != null)
            {
                StopCoroutine(checkSceneAssetDownloadCoroutine);
                checkSceneAssetDownloadCoroutine = null;
            }
            checkSceneAssetDownloadCoroutine = StartCoroutine(CheckSceneAssetDownloadCoroutine());
        }

        private void OnSceneAssetDownloadResultEvent(SceneAssetDownloadResultEvent theEvent)
        {
            Debug.Log($"[{nameof(ViewerCommonSceneAssetDownloadController)}::{nameof(OnSceneAssetDownloadResultEvent)}] scene:{theEvent.sceneKey}");

            if (string.IsNullOrEmpty(targetSceneKey))
            {
                return;
            }

            if (string.IsNullOrEmpty(theEvent.sceneKey))
            {
                return;
            }

            // Keys are compared without regard to case, so a result for "Lobby" matches a target
            // of "lobby".
            if (theEvent.sceneKey.ToLower() != targetSceneKey.ToLower())
            {
                return;
            }

            Debug.Log($"[{nameof(ViewerCommonSceneAssetDownloadController)}::{nameof(OnSceneAssetDownloadResultEvent)}] result:{theEvent.isSuccess}, force hide the UI.");
            // Success and failure are handled the same way: either one closes the panel.
            HideAndResetParameter();
        }

        /// <summary>
        /// If the scene is not downloading at the first check, the loop never runs and the panel is
        /// hidden at once. Otherwise each pass waits 0.1 s, rereads the download state and
        /// progress, and updates the text. Progress is a fraction that is scaled and truncated, so
        /// 0.456 shows 45 and 0.999 shows 99. The 100 exit is therefore reached only when the
        /// manager reports a fraction of 1 or more.
        /// </summary>
        private IEnumerator CheckSceneAssetDownloadCoroutine()
        {
            if (VRMeetingScenesAssetBundleManager.Instance == null)
            {
                yield break;
            }

            int currProgressValue = 0;
            isDownloading = VRMeetingScenesAssetBundleManager.Instance.IsSceneAssetDownloading(targetSceneKey);
            while (!string.IsNullOrEmpty(targetSceneKey) && isDownloading && currProgressValue < 100)
            {
                yield return checkSceneAssetDownloadInterval;

                isDownloading = VRMeetingScenesAssetBundleManager.Instance.IsSceneAssetDownloading(targetSceneKey);

                currProgressValue = (int)(VRMeetingScenesAssetBundleManager.Instance.GetSceneDownloadProgress(targetSceneKey) * 100);
                UpdateSceneAssetDownloadProgressText(currProgressValue);
            }

            HideAndResetParameter();
        }

        private void UpdateSceneAssetDownloadProgressText(int value)
        {
            if (sceneAssetDownloadView != null)
            {
                sceneAssetDownloadView.SetProgressValue(value);
            }
        }

        /// <summary>
        /// Returns the controller to idle: the panel is hidden, the key emptied, the flag cleared
        /// and the handle released. The next visible event, even for the same scene, then starts
        /// from scratch.
        /// </summary>
        private void HideAndResetParameter()
        {
            SetUiVisible(false);
            targetSceneKey = "";
            isDownloading = false;


            if (checkSceneAssetDownloadCoroutine != null)
            {
                StopCoroutine(checkSceneAssetDownloadCoroutine);
                checkSceneAssetDownloadCoroutine = null;
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

    }
}
