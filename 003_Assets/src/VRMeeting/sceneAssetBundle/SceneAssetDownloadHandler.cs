/*
 * Fetches the metadata for one user-made scene asset bundle and tracks whether its download
 * stalls. RequestCustomToolSceneAssetInfo starts a chain of two web requests: the first returns
 * the scene model and its config JSON, from which the handler picks the bundle name, hash, CRC and
 * scene name for the running platform. The second turns the platform's S3 key into a download URL.
 * With URL and hash in hand, the handler either reports an existing cached version or passes
 * itself to VRMeetingScenesAssetBundleManager to download. Each failure and each cache hit goes
 * through InvokeResult, which updates the error flag, calls the callback and posts an event on the
 * EventBus. CheckDownloadTimeOut is polled with elapsed time and ends the attempt when progress
 * has not moved for a full 30-second window.
 */
using UnityEngine;
using Newtonsoft.Json;
using CommonComponent;

namespace VRMeeting.sceneAssetBundle
{
    public class SceneAssetDownloadHandler
    {
        /// <summary>
        /// Holds the key in lowercase, as set by the constructor, and this lowercase form is what
        /// gets sent in the result event.
        /// </summary>
        private string sceneKey = "";
        public long ugcID;
        public string SceneKey { get { return sceneKey; } }
        public string assetURL = "";
        public string hash="";
        public string crc="";
        public string assetName = "";
        public string sceneName = "";
        public string infoURL = "";
        /// <summary>
        /// Public and only read in this class; CheckDownloadTimeOut compares it against
        /// tempProgress to detect a stall.
        /// </summary>
        public float progress;
        /// <summary>
        /// Snapshot of progress taken at the end of the last 30-second window that saw movement;
        /// starts at 0, so progress that never leaves 0 counts as a stall.
        /// </summary>
        private float tempProgress;
        /// <summary>
        /// Seconds counted in the current stall window; reset to 0 each time the window passes
        /// timeOut.
        /// </summary>
        private float fCountTimeout;
        private const float timeOut = 30f;
        /// <summary>
        /// While true, CheckDownloadTimeOut counts no time, so the two metadata requests are never
        /// timed out by it.
        /// </summary>
        public bool isDownloadingAssetInfo;
        private bool isDownloadError;
        public bool IsDownloadError { get { return isDownloadError; } }
        private bool isDownloadTimeOut;
        public DownloadSceneAssetType sceneType;
        /// <summary>
        /// Receives (success, message) from InvokeResult before the EventBus event is posted; may
        /// be null.
        /// </summary>
        public System.Action<bool, string> downloadResultCallback;

        /// <summary>
        /// The key is lowercased here, so it throws if theSceneKey is null.
        /// </summary>
        public SceneAssetDownloadHandler(DownloadSceneAssetType theSceneType, string theSceneKey, long theUgcId, System.Action<bool, string> callback)
        {
            ugcID = theUgcId;
            sceneType = theSceneType;
            sceneKey = theSceneKey.ToLower();
            downloadResultCallback = callback;
        }

        /// <summary>
        /// Stops counting once an error or timeout has been recorded. Worked example with fTime
        /// 0.5: the 61st call brings the count to 30.5, which is over 30. If progress still equals
        /// the snapshot, the timeout is reported once and isDownloadTimeOut blocks later checks.
        /// Otherwise the snapshot moves up to the current progress and a new 30-second window
        /// starts.
        /// </summary>
        public void CheckDownloadTimeOut(float fTime)
        {
            if (isDownloadError || isDownloadTimeOut) return;
            if (isDownloadingAssetInfo) return;
            fCountTimeout += fTime;
            if (fCountTimeout > timeOut)
            {
                // The counter is cleared in both branches, so each comparison covers a fresh
                // 30-second window rather than the whole elapsed time.
                fCountTimeout = 0;
                if (tempProgress == progress)
                {
                    isDownloadTimeOut = true;
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[SceneAssetDownloadHandler]:" +
                        "[CheckDownloadTimeOut]: Download Scene Asset TimeOut: Progress: "+ progress);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[SceneAssetDownloadHandler]:" +
                        "[CheckDownloadTimeOut]: Scene Key: "+sceneKey);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[SceneAssetDownloadHandler]:" +
                        "[CheckDownloadTimeOut]: "+ assetURL);
                    // InvokeResult(false) also sets isDownloadError, which is the other flag that
                    // stops further timeout checks.
                    InvokeResult(false, "Download Scene Asset TimeOut");               
                }
                else
                {
                    tempProgress = progress;
                }
            }
        }

        /// <summary>
        /// Copies every field of the other handler, including its timing state and the same
        /// callback delegate, so this handler continues that handler's attempt and reports to the
        /// same listener. The key is copied as stored, without being lowercased again.
        /// </summary>
        public void CopyData(SceneAssetDownloadHandler theHandler)
        {
            ugcID = theHandler.ugcID;
            sceneKey = theHandler.sceneKey;
            sceneName = theHandler.sceneName;
            assetURL = theHandler.assetURL;
            hash = theHandler.hash;
            crc = theHandler.crc;
            assetName = theHandler.assetName;
            infoURL = theHandler.infoURL;
            progress = theHandler.progress;
            tempProgress = theHandler.tempProgress;
            fCountTimeout = theHandler.fCountTimeout;
            isDownloadingAssetInfo = theHandler.isDownloadingAssetInfo;
            isDownloadError = theHandler.isDownloadError;
            isDownloadTimeOut = theHandler.isDownloadTimeOut;
            sceneType = theHandler.sceneType;
            downloadResultCallback = theHandler.downloadResultCallback;
        }

        /// <summary>
        /// Keeps isDownloadError in step with the latest result, so a success clears an earlier
        /// error flag. The direct callback fires first, then a SceneAssetDownloadResultEvent
        /// carrying the key, UGC id, result and message.
        /// </summary>
        public void InvokeResult(bool bSuccess, string msg)
        {
            isDownloadError = !bSuccess;
            downloadResultCallback?.Invoke(bSuccess, msg);
            VRMeeting.Events.SceneAssetDownloadResultEvent callbackEvent = new VRMeeting.Events.SceneAssetDownloadResultEvent(sceneKey, ugcID, bSuccess, msg);
            CommonComponent.EventBus.TriggerEvent(callbackEvent);
        }

        /// <summary>
        /// Clears only the state and timing flags; URL, hash, CRC and names stay, so a retry can
        /// reuse them.
        /// </summary>
        public void ResetDownload()
        {
            isDownloadError = false;
            isDownloadTimeOut = false;
            isDownloadingAssetInfo = false;
            progress = 0f;
            tempProgress = 0f;
            fCountTimeout = 0f;
        }

        /// <summary>
        /// The flag is set before the request goes out, so timeout polling is paused for the whole
        /// metadata phase. It is cleared only once a URL and hash are in hand; failure paths
        /// instead set the error flag through InvokeResult.
        /// </summary>
        public void RequestCustomToolSceneAssetInfo()
        {
            isDownloadingAssetInfo = true;
            Data.RetrieveCustomSceneInputData inputData = new Data.RetrieveCustomSceneInputData();
            inputData.id = ugcID;
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestCustomToolSceneAssetInfo]: ugcID: " + inputData.id);
            VrMeetingWebServiceHelperForCustomScene helper = new VrMeetingWebServiceHelperForCustomScene();
            helper.RetrieveCustomSceneRequest(inputData, OnRetrieveCustomSceneRequestComplete, OnRetrieveCustomSceneRequestFailed);         
        }

        /// <summary>
        /// Parses the scene model, then its nested config JSON, then chooses the bundle entry for
        /// the current platform. Every check that fails ends the chain with a specific failure
        /// message and returns without touching the session data.
        /// </summary>
        private void OnRetrieveCustomSceneRequestComplete(string inStr) 
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneRequestComplete]");
            Data.CustomSceneModel tempData = null;
            // If parsing throws, the failure is reported here and tempData stays null, so the
            // method then falls through to the invalid-data branch at the end.
            try
            {
                tempData = JsonUtility.FromJson<Data.CustomSceneModel>(inStr);
            }
            catch (System.Exception e)
            {
                InvokeResult(false, "OnRetrieveCustomSceneRequestComplete : Parse data exception");
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneRequestComplete] " +
                    "Unable to parse returned data, exception : " + e.Message);                 
            }
            Data.CustomSceneConfigData tempConfigData = null;
            if (tempData != null)
            {
                // The config is a JSON string inside the model and is parsed separately; an empty
                // string is treated as a failure before any parsing.
                if (!string.IsNullOrEmpty(tempData.configJson)) 
                {
                    tempConfigData = JsonUtility.FromJson<Data.CustomSceneConfigData>(tempData.configJson);
                    if (tempConfigData == null)
                    {
                        Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneRequestComplete]:Error: customSceneConfigData is null, raw JSON string : " + tempData.configJson);
                        InvokeResult(false, "CustomToolScene ConfigData is null");
                        return;
                    }
                }
                else 
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneRequestComplete]:Error: tempData.configJson is null or empty");
                    InvokeResult(false, "CustomToolScene ConfigJson is null or empty");
                    return;
                }                    
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneRequestComplete]: CurrentPlatform : " + CommonComponent.VRSystem.instance.CurrentPlatform);
                string s3key = "";
                string sceneName = "";
                Data.CustomSceneConfigAssetBundleInfoData tempAbConfigData = null;               
                // Each branch needs three things for its platform: a non-empty S3 key on the
                // model, a non-empty bundle info list whose first entry is non-null, and a
                // non-empty first scene name in that entry. Only the first bundle entry and its
                // first scene name are ever used.
                switch (CommonComponent.VRSystem.instance.CurrentPlatform)
                {                    
                    case CommonComponent.VRSystem.VRPlatform.MacOS:
                        if (string.IsNullOrEmpty(tempData.abS3KeyMac)) 
                        {
                            InvokeResult(false, "CustomToolScene abS3KeyMac is null or empty");
                            return;
                        }
                        if (tempConfigData.assetBundleInfoForMac == null || !System.Linq.Enumerable.Any(tempConfigData.assetBundleInfoForMac) || tempConfigData.assetBundleInfoForMac[0] == null)
                        {
                            InvokeResult(false, "CustomToolScene assetBundleInfoForMac[0] is null");
                            return;
                        }
                        if (string.IsNullOrEmpty(tempConfigData.assetBundleInfoForMac[0].SceneName[0]))
                        {
                            InvokeResult(false, "CustomToolScene macOS SceneName is null or empty");
                            return;
                        }
                        s3key = tempData.abS3KeyMac;
                        sceneName = tempConfigData.assetBundleInfoForMac[0].SceneName[0];
                        tempAbConfigData = tempConfigData.assetBundleInfoForMac[0];
                        break;
                    case CommonComponent.VRSystem.VRPlatform.IOS:
                        if (string.IsNullOrEmpty(tempData.abS3KeyIos))
                        {
                            InvokeResult(false, "CustomToolScene abS3KeyIos is null or empty");
                            return;
                        }
                        if (tempConfigData.assetBundleInfoForIos == null || !System.Linq.Enumerable.Any(tempConfigData.assetBundleInfoForIos) || tempConfigData.assetBundleInfoForIos[0] == null)
                        {
                            InvokeResult(false, "CustomToolScene assetBundleInfoForIos[0] is null");
                            return;
                        }
                        if (string.IsNullOrEmpty(tempConfigData.assetBundleInfoForIos[0].SceneName[0]))
                        {
                            InvokeResult(false, "CustomToolScene iOS SceneName is null or empty");
                            return;
                        }
                        s3key = tempData.abS3KeyIos;
                        sceneName = tempConfigData.assetBundleInfoForIos[0].SceneName[0];
                        tempAbConfigData = tempConfigData.assetBundleInfoForIos[0];
                        break;
                    // Android, WaveVR and Oculus mobile all use the Android key and bundle list.
                    case CommonComponent.VRSystem.VRPlatform.Android:
                    case CommonComponent.VRSystem.VRPlatform.WaveVR:
                    case CommonComponent.VRSystem.VRPlatform.OculusVRMobile:
                        if (string.IsNullOrEmpty(tempData.abS3KeyAndroid))
                        {
                            InvokeResult(false, "CustomToolScene abS3KeyAndroid is null or empty");
                            return;
                        }
                        if (tempConfigData.assetBundleInfoForAndroid == null || !System.Linq.Enumerable.Any(tempConfigData.assetBundleInfoForAndroid) || tempConfigData.assetBundleInfoForAndroid[0] == null)
                        {
                            InvokeResult(false, "CustomToolScene assetBundleInfoForAndroid[0] is null");
                            return;
                        }
                        if (string.IsNullOrEmpty(tempConfigData.assetBundleInfoForAndroid[0].SceneName[0]))
                        {
                            InvokeResult(false, "CustomToolScene Android SceneName is null or empty");
                            return;
                        }
                        s3key = tempData.abS3KeyAndroid;
                        sceneName = tempConfigData.assetBundleInfoForAndroid[0].SceneName[0];
                        tempAbConfigData = tempConfigData.assetBundleInfoForAndroid[0];
                        break;
                    // Any platform not named above, PC included, falls back to the PC key and
                    // bundle list.
                    default :
                        if (string.IsNullOrEmpty(tempData.abS3KeyPc))
                        {
                            InvokeResult(false, "CustomToolScene abS3KeyPc is null or empty");
                            return;
                        }
                        if (tempConfigData.assetBundleInfoForPc == null || !System.Linq.Enumerable.Any(tempConfigData.assetBundleInfoForPc) || tempConfigData.assetBundleInfoForPc[0] == null)
                        {
                            InvokeResult(false, "CustomToolScene assetBundleInfoForPc[0] is null");
                            return;
                        }
                        if (string.IsNullOrEmpty(tempConfigData.assetBundleInfoForPc[0].SceneName[0]))
                        {
                            InvokeResult(false, "CustomToolScene PC SceneName is null or empty");
                            return;
                        }
                        s3key = tempData.abS3KeyPc;
                        sceneName = tempConfigData.assetBundleInfoForPc[0].SceneName[0];
                        tempAbConfigData = tempConfigData.assetBundleInfoForPc[0];
                        break;
                }
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneRequestComplete] S3 key : " + s3key + ", scene name : " 
                            + sceneName);
                if (tempAbConfigData != null)
                {
                    // Hash and CRC are kept on the handler; the hash is checked for emptiness
                    // later and used for the cache lookup.
                    assetName = tempAbConfigData.AssetBundleName;
                    hash = tempAbConfigData.Hash;
                    crc = tempAbConfigData.Crc;
                    this.sceneName = sceneName;
                }
                else
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneRequestComplete]: Error: tempAbConfigData is null");
                    InvokeResult(false, "CustomToolSceneTempAbConfigData is null");
                    return;
                }
                // The session gets the full config and the chosen scene name before the URL
                // request is made, so these stay set even if the URL step later fails.
                VRMeetingDataManager.instance.SessionData.SetCustomSceneData(tempConfigData);
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene = sceneName;
                RetrieveUrlByS3Key(s3key);               
                return;
            }
            Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneRequestComplete]:Error: invalid data, raw str : "+inStr);               
            InvokeResult(false, "CustomToolScene Invalid CustomSceneModel data");
        }

        /// <summary>
        /// The service's error text is only logged; the callback and event get a fixed message.
        /// </summary>
        private void OnRetrieveCustomSceneRequestFailed(string inErr) 
        {
            Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneRequestFailed] Err : "+ inErr);
            InvokeResult(false, "CustomToolScene Retrieve Data Request Failed");
        }

        /// <summary>
        /// Second request of the chain; its reply goes to OnRetrieveUrlByS3KeyRequestComplete or
        /// OnRetrieveUrlByS3KeyRequestFailed.
        /// </summary>
        private void RetrieveUrlByS3Key(string inS3Key)
        {         
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RetrieveUrlByS3Key]");
            Data.RetrieveUrlByS3KeyInputData inData = new Data.RetrieveUrlByS3KeyInputData();
            inData.s3Key = inS3Key;
            VrMeetingWebServiceHelperForCustomScene helper = new VrMeetingWebServiceHelperForCustomScene();
            helper.RetrieveUrlByS3KeyRequest(inData, OnRetrieveUrlByS3KeyRequestComplete, OnRetrieveUrlByS3KeyRequestFailed);
        }

        /// <summary>
        /// An empty reply skips parsing and leaves tempData null, which ends in the invalid-data
        /// failure at the bottom.
        /// </summary>
        private void OnRetrieveUrlByS3KeyRequestComplete(string inStr)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]");
            Data.UrlsData tempData = null;
            if (!string.IsNullOrEmpty(inStr))
            {
                try
                {
                    tempData = JsonUtility.FromJson<Data.UrlsData>(inStr);
                }
                catch(System.Exception e)
                {
                    InvokeResult(false, "OnRetrieveUrlByS3KeyRequestComplete : Parse json exception");
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]: Exception : "+e.Message);
                }
            }
            if (tempData != null)
            {
                if (tempData.Urls == null || !System.Linq.Enumerable.Any(tempData.Urls))
                {
                    InvokeResult(false, "Get URL fail");
                    return;
                }
                // This local sceneKey hides the field and is only logged; the handler's own key is
                // not changed by the reply.
                string sceneKey = tempData.Urls[0].Key;
                string sceneUrl = tempData.Urls[0].Url;
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]: SceneKey: " + sceneKey);
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]: SceneUrl: " + sceneUrl);
                // Only the first entry's URL is used, and assetURL is assigned before the
                // emptiness check, so a failed attempt can still leave an empty or null URL on the
                // handler.
                assetURL = sceneUrl;
                if (string.IsNullOrEmpty(assetURL)) 
                {
                    InvokeResult(false, "Get URL fail");
                    return;
                }
                // The hash is needed below for Hash128.Parse and the cache check, so an empty one
                // fails here first.
                if (string.IsNullOrEmpty(hash))
                {
                    InvokeResult(false, "Get HASH fail");
                    return;
                }
                // The metadata phase is over, so CheckDownloadTimeOut starts counting from this
                // point.
                isDownloadingAssetInfo = false;
                // Unity's cache is checked for this exact URL and hash version. On a hit, the
                // manager is handed this handler and success is reported at once. On a miss, the
                // handler goes to the manager for download, and no result is reported from this
                // method.
                if (Caching.IsVersionCached(assetURL, Hash128.Parse(hash)))
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]: Have scene asset cache");
                    ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.TempDownloadedSceneHandlerData(this);
                    InvokeResult(true, "Already have custom tool scene cache");
                }
                else
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]: Download custom tool scene asset");
                    ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.DownloadCustomToolSceneAsset(this);
                }
                
                return;
            }
            Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]: Error: Return data is invalid, raw string : "+inStr);
            InvokeResult(false, "CustomToolScene RetrieveUrlByS3Key Request data is invalid");
        }

        /// <summary>
        /// As with the first request, the service's error is logged and a fixed failure message is
        /// reported.
        /// </summary>
        private void OnRetrieveUrlByS3KeyRequestFailed(string inErr)
        {
            Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestFailed] Err : "+ inErr);
            InvokeResult(false, "CustomToolScene RetrieveUrlByS3Key Request Fail");
        }
    }
}
