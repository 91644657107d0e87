/*
 * Drives a portal's scene-download indicator: a "checking" object shown while a download is
 * pending, and a progress panel with localized loading and failure text. Start decides whether the
 * checking object appears at all. Update then polls VRMeetingScenesAssetBundleManager every frame,
 * keyed by the scene key or, when that is empty, by the UGC id. It swaps the checking object for
 * the progress panel once real progress shows, and reports failures. A
 * SceneAssetDownloadResultEvent on the EventBus can settle the outcome sooner. FinishProgress
 * stops the polling and runs a coroutine that animates the bar to 100% and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CommonComponent;
using VRMeeting.Altatro.Portal;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Events;

namespace VRMeeting.SceneAssetDownload
{
    public class PortalDownloadAssetController : MonoBehaviour
    {
        #region Components
        [SerializeField]
        private GameObject checkingObj;
        [SerializeField]
        private GameObject downloadObj;
        [SerializeField]
        private ViverseSuperAppPortalController portal;
        #endregion

        #region UI
        [SerializeField]
        private TextMeshProUGUI textProgress;
        #endregion

        #region Data
        /// <summary>
        /// Download percentage from 0 to 100, truncated from the manager's 0–1 fraction, and shown
        /// in the progress text.
        /// </summary>
        private int nProgress;
        /// <summary>
        /// UGC scene id used for matching when there is no scene key; -1 means it was never set,
        /// and Update then skips the UGC branches.
        /// </summary>
        private long ugcSceneId = -1;
        /// <summary>
        /// Once true, Update returns early and polling stops. FinishProgress sets it, and a
        /// matching result event sets it to that event's isSuccess.
        /// </summary>
        private bool bDownloadSuccess = false;
        #endregion

        #region CMS Manager
        private VRMeetingScenesAssetBundleManager scenesAssetBundleManagerInstance
        {
            get { return VRMeetingScenesAssetBundleManager.Instance; }
        }
        #endregion

        public void SetSceneUgcId(long ugcID)
        {
            ugcSceneId = ugcID;
        }

        /// <summary>
        /// Key used for every manager query and for event matching: the portal's DownloadSceneKey,
        /// or an empty string when no portal is assigned. An empty key sends Update to the UGC-id
        /// branches instead.
        /// </summary>
        protected virtual string GetSceneKey()
        {
            if (portal != null)
            {
                return portal.DownloadSceneKey;
            }
            return "";
        }

        // Start is called before the first frame update
        void Start()
        {
            // Paired with the unsubscribe in OnDestroy, so results are received for the whole
            // lifetime of the component, even while it is disabled.
            EventBus.StartListeningEvent<SceneAssetDownloadResultEvent>(OnSceneAssetDownloadResultEvent);

            if (textProgress != null)
            {
                textProgress.text = "";
            }

            if (downloadObj != null)
            {
                downloadObj.SetActive(false);
            }

            // The checking object stays visible only when a portal exists, it has a download key
            // and its PortalData.Uri is empty. Any other combination hides it from the start.
            if (checkingObj != null)
            {
                if (portal != null)
                {
                    if (string.IsNullOrEmpty(portal.DownloadSceneKey))
                    {
                        Debug.Log("[PortalDownloadAssetController]:[Start]: scene key is null or empty, disable circle UI");
                        checkingObj.SetActive(false);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(portal.PortalData.Uri))
                        {
                            Debug.Log("[PortalDownloadAssetController]:[Start]: there is a Uri link, disable circle UI");
                            checkingObj.SetActive(false);
                        }
                        else
                        {
                            checkingObj.SetActive(true);
                        }
                    }
                }
                else
                {
                    Debug.Log("[PortalDownloadAssetController]:[Start]: portal is null, disable circle UI");
                    checkingObj.SetActive(false);
                }
            }
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<SceneAssetDownloadResultEvent>(OnSceneAssetDownloadResultEvent);
        }

        private void OnSceneAssetDownloadResultEvent(SceneAssetDownloadResultEvent theEvent)
        {
            Debug.Log("[PortalDownloadAssetController]:[OnSceneAssetDownloadResultEvent]");
            Debug.Log("[PortalDownloadAssetController]:[OnSceneAssetDownloadResultEvent]: scene key: " + theEvent.sceneKey);
            Debug.Log("[PortalDownloadAssetController]:[OnSceneAssetDownloadResultEvent]: ugcId: " + theEvent.ugcId);

            // An event matches either by scene key, compared case-insensitively and only when this
            // controller has a non-empty key, or by an equal UGC id.
            if ((!string.IsNullOrEmpty(GetSceneKey()) && theEvent.sceneKey.ToLower() == GetSceneKey().ToLower()) ||
                ugcSceneId == theEvent.ugcId)
            {
                bDownloadSuccess = theEvent.isSuccess;

                // Always close the circle UI after getting the result
                if (checkingObj != null)
                {
                    checkingObj.SetActive(false);
                }

                // On success the bar is only finished if the progress panel is already showing. If
                // it never appeared, hiding the checking object is the only visible change.
                if (theEvent.isSuccess)
                {
                    // The download progress UI already turn on
                    if (downloadObj != null && downloadObj.activeSelf)
                    {
                        FinishProgress();
                    }
                }
                else
                {
                    SetDownloadFailText();
                }
            }
        }

        /// <summary>
        /// Shows the progress panel and writes the localized "loading" label, or the English
        /// fallback, above the percentage. For example, nProgress 42 with no translation gives
        /// "Loading...\n42%".
        /// </summary>
        private void SetLoadingText()
        {
            if (downloadObj != null)
            {
                downloadObj.SetActive(true);
            }

            string sLoadingText = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Loading");
            if (textProgress != null)
            {
                if (string.IsNullOrEmpty(sLoadingText))
                {
                    textProgress.text = "Loading...\n" + nProgress + "%";
                }
                else
                {
                    textProgress.text = sLoadingText + "\n" + nProgress + "%";
                }
            }
        }

        /// <summary>
        /// Shows the progress panel with two parts: the failure message on one line, then the retry
        /// hint. Each part falls back to English when the localization lookup returns an empty
        /// string.
        /// </summary>
        private void SetDownloadFailText()
        {
            if (downloadObj != null)
            {
                downloadObj.SetActive(true);
            }

            if (textProgress != null)
            {
                string sDoenloadedFailText = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SceneAssetBundle_DownloadFail");
                if (string.IsNullOrEmpty(sDoenloadedFailText))
                {
                    textProgress.text = "Downloaded fail" + "\n";
                }
                else
                {
                    textProgress.text = sDoenloadedFailText + "\n";
                }
                
                string sDownloadAgainPortal = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SceneAssetBundle_DownloadAgainPortal");
                if (string.IsNullOrEmpty(sDownloadAgainPortal))
                {
                    textProgress.text += "Please click the portal to try again";
                }
                else
                {
                    textProgress.text += sDownloadAgainPortal;
                }
            }
        }

        /// <summary>
        /// Ends polling before the coroutine starts; Update otherwise keeps meeting its finish
        /// condition every frame and would start the coroutine again each time.
        /// </summary>
        private void FinishProgress()
        {
            Debug.Log("[PortalDownloadAssetController]:[FinishProgress]: " + GetSceneKey());
            // Avoid to call FinishProgress() many times
            bDownloadSuccess = true;

            StartCoroutine(ContinueFinishProgressBar());
        }

        /// <summary>
        /// Raises the percentage by one per frame up to 100, so finishing from 63% takes 37 frames.
        /// It then pauses for half a second of scaled time and hides both objects.
        /// </summary>
        private IEnumerator ContinueFinishProgressBar()
        {
            while (nProgress < 100)
            {
                nProgress++;
                if (nProgress > 100)
                {
                    nProgress = 100;
                }

                SetLoadingText();
                yield return null;
            }
 
            yield return new WaitForSeconds(0.5f);
            Debug.Log("[PortalDownloadAssetController]:[ContinueFinishProgressBar]: Close progress UI : " + GetSceneKey());

            // Close Progress UI
            if (downloadObj != null)
            {
                downloadObj.SetActive(false);
            }

            // Avoid the circle UI to show
            if (checkingObj != null)
            {
                checkingObj.SetActive(false);
            }
        }

        private void Update()
        {
            if (scenesAssetBundleManagerInstance == null) { return; }

            // Polling stops here once the download has been finished, either by FinishProgress or
            // by a successful result event.
            if (bDownloadSuccess) { return; }

            // The first branch polls while the progress panel is visible. The else branch watches
            // for the moment to replace the checking object with the panel.
            if (downloadObj.activeSelf)
            {
                if (!string.IsNullOrEmpty(GetSceneKey()))
                {
                    bool bDownloadFail = scenesAssetBundleManagerInstance.IsSceneAssetDownloadFail(GetSceneKey());
                    // A failure rewrites the failure text on every frame while the manager still
                    // reports it, because bDownloadSuccess stays false.
                    if (bDownloadFail)
                    {
                        Debug.Log("[PortalDownloadAssetController]:[Update]: SceneAssetDownloadFail : " + GetSceneKey());
                        SetDownloadFailText();
                        return;
                    }

                    bool bIsDownloading = scenesAssetBundleManagerInstance.IsSceneAssetDownloading(GetSceneKey());
                    if (bIsDownloading)
                    {
                        // This progress is multi request progress
                        nProgress = (int)(scenesAssetBundleManagerInstance.GetSceneDownloadProgress(GetSceneKey()) * 100);
                        // Only progress above 1% is shown, so a value of 0 or 1 leaves the text as
                        // it was. For example, a fraction of 0.257 becomes 25 and is displayed.
                        if (nProgress > 1)
                        {
                            SetLoadingText();
                        }
                    }
                    else
                    {
                        // When the download is no longer running and the scene has also left the
                        // download handler, it is treated as finished. While it is still in the
                        // handler, nothing happens until a later frame.
                        bool bInDownloadHandler = scenesAssetBundleManagerInstance.IsInDownloadHandler(GetSceneKey());
                        if (!bInDownloadHandler)
                        {
                            Debug.Log("[PortalDownloadAssetController]:[Update]: Ready Finish : " + GetSceneKey());
                            FinishProgress();
                        }
                    }
                }
                else if (ugcSceneId != -1)
                {
                    // Mirrors the scene-key branch above, but every manager query uses the UGC id.
                    bool bDownloadFail = scenesAssetBundleManagerInstance.IsSceneAssetDownloadFail(ugcSceneId);
                    if (bDownloadFail)
                    {
                        Debug.Log("[PortalDownloadAssetController]:[Update]: SceneAssetDownloadFail : ugcId: " + ugcSceneId);
                        SetDownloadFailText();
                        return;
                    }

                    bool bIsDownloading = scenesAssetBundleManagerInstance.IsSceneAssetDownloading(ugcSceneId);
                    if (bIsDownloading)
                    {
                        // This progress is multi request progress
                        nProgress = (int)(scenesAssetBundleManagerInstance.GetSceneDownloadProgress(ugcSceneId) * 100);
                        if (nProgress > 1)
                        {
                            SetLoadingText();
                        }
                    }
                    else
                    {
                        bool bInDownloadHandler = scenesAssetBundleManagerInstance.IsInDownloadHandler(ugcSceneId);
                        if (!bInDownloadHandler)
                        {
                            Debug.Log("[PortalDownloadAssetController]:[Update]: Ready Finish : ugcId: " + ugcSceneId);
                            FinishProgress();
                        }
                    }
                }
            }
            else
            {
                // downloadObj is false

                if (!string.IsNullOrEmpty(GetSceneKey()))
                {
                    bool bDownloadFail = scenesAssetBundleManagerInstance.IsSceneAssetDownloadFail(GetSceneKey());
                    if (bDownloadFail)
                    {
                        Debug.Log("[PortalDownloadAssetController]:[Update]: active downloadObj : SceneAssetDownloadFail : " + GetSceneKey());
                        if (checkingObj != null)
                        {
                            checkingObj.SetActive(false);
                        }
                        // SetDownloadFailText activates the progress panel, so from the next frame
                        // Update polls through the visible-panel branch.
                        SetDownloadFailText();
                        return;
                    }

                    bool bInDownloadHandler = scenesAssetBundleManagerInstance.IsInDownloadHandler(GetSceneKey());
                    bool bInInfoHandler = scenesAssetBundleManagerInstance.IsSceneAssetInfoDownloading(GetSceneKey());
                    // The panel appears only once the scene is in the download handler and its
                    // asset info is no longer being fetched. Progress must also exceed 1%, so the
                    // checking object stays up until real progress is reported.
                    if (bInDownloadHandler && !bInInfoHandler)
                    {
                        nProgress = (int)(scenesAssetBundleManagerInstance.GetSceneDownloadProgress(GetSceneKey()) * 100);
                        if (nProgress > 1)
                        {
                            Debug.Log("[PortalDownloadAssetController]:[Update]: active downloadObj : InDownloadHandler : " + GetSceneKey());

                            if (checkingObj != null)
                            {
                                checkingObj.SetActive(false);
                            }

                            if (downloadObj != null)
                            {
                                downloadObj.SetActive(true);
                            }

                            if (portal != null)
                            {
                                // Only portals set to auto-transit announce that the panel is
                                // visible, and only in this scene-key branch; the UGC-id branch
                                // raises no event.
                                if (portal.IsAutoTransit == true)
                                {
                                    EventBus.TriggerEvent(new PortalSceneAssetDownloadUiVisibleEvent(true, GetSceneKey()));
                                }
                            }
                        }
                    }
                }
                else if(ugcSceneId != -1)
                {
                    bool bDownloadFail = scenesAssetBundleManagerInstance.IsSceneAssetDownloadFail(ugcSceneId);
                    if (bDownloadFail)
                    {
                        Debug.Log("[PortalDownloadAssetController]:[Update]: active downloadObj : SceneAssetDownloadFail : ugcId: " + ugcSceneId);
                        if (checkingObj != null)
                        {
                            checkingObj.SetActive(false);
                        }
                        SetDownloadFailText();
                        return;
                    }

                    bool bInDownloadHandler = scenesAssetBundleManagerInstance.IsInDownloadHandler(ugcSceneId);
                    bool bInInfoHandler = scenesAssetBundleManagerInstance.IsSceneAssetInfoDownloading(ugcSceneId);
                    if (bInDownloadHandler && !bInInfoHandler)
                    {
                        // The percentage is stored here, but the text is written only by the
                        // visible-panel branch from the next frame on.
                        nProgress = (int)(scenesAssetBundleManagerInstance.GetSceneDownloadProgress(ugcSceneId) * 100);
                        if (nProgress > 1)
                        {
                            Debug.Log("[PortalDownloadAssetController]:[Update]: active downloadObj : InDownloadHandler : ugcId: " + ugcSceneId);

                            if (checkingObj != null)
                            {
                                checkingObj.SetActive(false);
                            }

                            if (downloadObj != null)
                            {
                                downloadObj.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }
}
