/*
 * Shows download progress for a scene before a portal transition. Initialize stores the portal
 * model and hides both texts, and Update then polls the scene asset-bundle manager every frame for
 * the model's sceneKey. While the manager handles that scene, has finished fetching its info and
 * reports no failure, the texts are shown with the real progress as a percentage. When the scene
 * is not in the download handler, a counter rises by one per frame up to 100 instead. A
 * download-result event sets the success or failure flag and, on success, forces 100%.
 */
using CommonComponent;
using UnityEngine;
using TMPro;
using SmartLocalization;
using VRMeeting.Altatro.Portal;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Events;
using VRMeeting.Events.PDS;

namespace VRMeeting.Minimap
{
    public class MinimapLoadingScreen : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI progressText;
        [SerializeField] private TextMeshProUGUI contentText;
        private string roomToken;
        private ViverseSuperAppPortalModel portalData;
        /// <summary>
        /// Percentage shown in progressText, kept as a whole number from 0 upward.
        /// </summary>
        private int currentProgress;
        
        private bool downloadSucceed;
        private bool downloadFailed;
        
        private void OnEnable()
        {
            ChangeLanguage();
            EventBus.StartListeningEvent<SceneAssetDownloadResultEvent>(OnSceneAssetDownloadResultGet);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<SceneAssetDownloadResultEvent>(OnSceneAssetDownloadResultGet);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent) 
        {
            if(theEvent.settingItemId== VRMeeting.SettingsItemId.Language)
            {
                Debug.Log("[MinimapLoadingScreen::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }
        
        public void ChangeLanguage() {
            contentText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_LoadingScreen_Downloading");
        }

        /// <summary>
        /// On success, 100% is written at once.
        /// </summary>
        private void OnSceneAssetDownloadResultGet(SceneAssetDownloadResultEvent theEvent)
        {
            Debug.LogError("OnSceneAssetDownloadResultGet");
            if (theEvent.isSuccess)
            {
                Debug.LogError("downloadSucceed");
                downloadSucceed = true;
                currentProgress = 100;
                progressText.text = currentProgress.ToString() + "%";
            }
            else
            {
                Debug.LogError("downloadFailed");
                downloadFailed = true;
            }
        }
        
        /// <summary>
        /// Nothing happens until Initialize has supplied a portal model. While the scene's info is
        /// still downloading or the download failed, the last percentage is rewritten unchanged.
        /// </summary>
        private void Update()
        {
            if (this.portalData != null)
            {
                string sceneKey = this.portalData.sceneKey;
                if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsInDownloadHandler(sceneKey) == true &&
                    ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsSceneAssetInfoDownloading(sceneKey) == false)
                {
                    if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsSceneAssetDownloadFail(sceneKey) == false)
                    {
                        if (this.progressText.gameObject.activeSelf == false)
                        {
                            this.progressText.gameObject.SetActive(true);
                        }
                        
                        if (this.contentText.gameObject.activeSelf == false)
                        {
                            this.contentText.gameObject.SetActive(true);
                        }
                        
                        // The manager's progress fraction is scaled and truncated, so 0.457 shows
                        // as 45%.
                        int progress = (int)(ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.GetSceneDownloadProgress(sceneKey) * 100.0f);
                        currentProgress = progress;
                    }
                }
                else if (ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsInDownloadHandler(sceneKey) == false)
                {
                    // Without a handler entry for the scene, progress advances one per frame and
                    // stops at 100, so starting from 0 it takes 100 frames to reach 100%.
                    currentProgress = currentProgress + 1;
                    if (currentProgress > 100)
                    {
                        currentProgress = 100;
                    }
                }
                this.progressText.text = currentProgress.ToString() + "%";
            }
        }
        
        /// <summary>
        /// Resets progress to 0 and hides both texts; only the real-download branch of Update makes
        /// them visible again.
        /// </summary>
        public void Initialize(string roomToken, ViverseSuperAppPortalModel portalData)
        {
            this.roomToken = roomToken;
            this.portalData = portalData;
            currentProgress = 0;
            this.progressText.gameObject.SetActive(false);
            this.contentText.gameObject.SetActive(false);
        }
    }
}
