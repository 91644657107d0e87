/*
 * Downloads a macOS disk image for a newer app version into a dmg folder under the persistent data
 * path and opens it on request. On macOS editor or player builds it listens for a version-checked
 * event; when the minor version is reported invalid it derives a versioned file name, the local
 * path and the download URL from the server version, and starts a coroutine that reuses an
 * existing local file when its size matches the remote content length and downloads otherwise.
 * Errors reported by the download callback decide IsTargetDmgReady. A viewer-mode event opens the
 * image with the system open command and quits the app when that succeeds.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.UI;

namespace VRMeeting
{
    public class VRMeetingMacUpdateManager : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton reference, assigned only by the instance getter.
        /// </summary>
        static VRMeetingMacUpdateManager macUpdateMgr;
        private string targetDmgFileName = "VIVERSEforBusiness.dmg";
        /// <summary>
        /// Recomputed on every read, so it follows targetDmgFileName after a version event changes
        /// it; for the name VFB_v15_Mac.dmg it is persistentDataPath + "/dmg/VFB_v15_Mac.dmg".
        /// </summary>
        private string targetDmgFilePath { get { return Application.persistentDataPath + "/" + "dmg" + "/" + targetDmgFileName; } }
        /// <summary>
        /// Set by TriggerDownloadAndOpenDmg before each download coroutine starts; the coroutine
        /// reads it for both the size query and the download.
        /// </summary>
        private string targetDmgFileUrl = "";

        const string DMG_HOST_URL = "https://downloads.example/static-misc/vsync/vfb/mac/";
        const string DEFAULT_DMG_NAME = "VIVERSEforBusiness.dmg";
        const string DMG_FILE_NAME_PATTERN_GLOBAL = "VFB_v{0}{1}_Mac.dmg";
        const string DMG_FILE_NAME_PATTERN_CN = "VFB_v{0}{1}_Mac_CN.dmg";
        /// <summary>
        /// Cleared at the start of each download run and set only by OnDownloadFromUrlError; a
        /// non-empty value after the download step marks the run as failed and keeps
        /// isTargetDmgReady false.
        /// </summary>
        private string theLastDownloadDmgError = "";
        private bool isNewVersionDetected = false;
        private bool isTargetDmgReady = false;
        /// <summary>
        /// Cached yield instruction reused by the size-query wait loop so it polls once per second.
        /// </summary>
        private WaitForSeconds checkDownloadDmgPeriod = new WaitForSeconds(1f);
        /// <summary>
        /// Handle of the running check-and-download coroutine; it is stopped before a new run
        /// starts and on disable.
        /// </summary>
        private Coroutine checkAndDownloadDmgCoroutine;
        /// <summary>
        /// Handle of the file download returned by the web service helper; it is cancelled through
        /// WebRequestManager rather than StopCoroutine, and cleared when a run ends.
        /// </summary>
        private Coroutine downloadFileCoroutine;
        private bool isDestroyed = false;
        public static VRMeetingMacUpdateManager instance
        {
            get
            {
                // Unity's overloaded bool test also treats a destroyed cached component as
                // missing, so a new search runs then; if none is found an error is logged and null
                // is returned, so callers must handle null.
                if (!macUpdateMgr)
                {
                    macUpdateMgr = FindObjectOfType(typeof(VRMeetingMacUpdateManager)) as VRMeetingMacUpdateManager;

                    if (!macUpdateMgr)
                    {
                        Debug.LogError("There need to be one active VRMeetingMacUpdateManager script on a GameObject in your scene.");
                    }
                }

                return macUpdateMgr;
            }
        }

        public bool IsNewVersionDetected { get { return isNewVersionDetected; } }
        public bool IsTargetDmgReady { get { return isTargetDmgReady; } }

        private void Awake()
        {

        }

        private void OnEnable()
        {
            // Listeners are registered only on macOS editor or player; OnDisable repeats the same
            // platform test so registration and removal stay paired.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                EventBus.StartListeningEvent<ViverseBusinessVersionCheckedEvent>(OnViverseBusinessVersionCheckedEvent);
                EventBus.StartListeningEvent<ViewerModeOpenMacUpdaterDmgEvent>(OnViewerModeOpenMacUpdaterDmgEvent);
            }
        }

        private void OnDisable()
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
            {
                EventBus.StopListeningEvent<ViverseBusinessVersionCheckedEvent>(OnViverseBusinessVersionCheckedEvent);
                EventBus.StopListeningEvent<ViewerModeOpenMacUpdaterDmgEvent>(OnViewerModeOpenMacUpdaterDmgEvent);
            }
            // Stopping here keeps a disabled object from continuing a check or download; the
            // handles are nulled so a later run does not try to stop them again.
            if (checkAndDownloadDmgCoroutine != null)
            {
                StopCoroutine(checkAndDownloadDmgCoroutine);
                checkAndDownloadDmgCoroutine = null;
            }

            if(downloadFileCoroutine != null)
            {
                ManagerComponent<WebRequestManager>.Instance.CancelDownloadFileCoroutine(downloadFileCoroutine);
                downloadFileCoroutine = null;
            }
        }

        private void OnDestroy()
        {
            isDestroyed = true;
        }

        private void TriggerDownloadAndOpenDmg(string targetUrl)
        {
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][OpenDmgInstTriggerDownloadAndOpenDmgaller]");

            // Only one check-and-download run is kept: a new request stops the previous coroutine,
            // and any earlier download is cancelled inside the new run before it downloads.
            if (checkAndDownloadDmgCoroutine != null)
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][OpenDmgInstTriggerDownloadAndOpenDmgaller] Force stop previous coroutine.");
                StopCoroutine(checkAndDownloadDmgCoroutine);
                checkAndDownloadDmgCoroutine = null;
            }

            // Stored before starting the coroutine because HandleDownloadTargetDmgCoroutine reads
            // this field rather than a parameter.
            targetDmgFileUrl = targetUrl;
            checkAndDownloadDmgCoroutine = StartCoroutine(HandleDownloadTargetDmgCoroutine());
        }

        /// <summary>
        /// Decides whether a download is needed, performs it and marks IsTargetDmgReady; a local
        /// file of 120000000 bytes against a reported length of 120000000 skips the download, while
        /// a reported 119000000 triggers a fresh one. With isAutoOpened true it also opens the
        /// installer after success.
        /// </summary>
        private IEnumerator HandleDownloadTargetDmgCoroutine(bool isAutoOpened = false)
        {
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] isAutoOpened:{isAutoOpened}");
            yield return null;  // Wait to next frame to avoid some bug may cause by other function called this function.

            bool isFileExisted = IsTargetFileExist(targetDmgFilePath);

            bool isNeedDownloadTargetDmg = false;
            // Both values are reset up front so an error or readiness from an earlier run cannot
            // leak into this one; IsTargetDmgReady stays false until this run finishes without
            // error.
            theLastDownloadDmgError = "";
            isTargetDmgReady = false;
            if (isFileExisted)
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] File exist, try to check file size.");

                bool isSizeQueryReady = false;
                long targetUrlFileLength = 0;
                // The length arrives through a callback, so the loop below polls the flag once per
                // second until the callback has run.
                ManagerComponent<WebRequestManager>.Instance.GetContentLength(targetDmgFileUrl, delegate (long length)
                {
                    targetUrlFileLength = length;
                    isSizeQueryReady = true;
                });

                isNeedDownloadTargetDmg = true;
                while (!isSizeQueryReady)
                {
                    yield return checkDownloadDmgPeriod;
                }

                // GetFileSize returns -1 when the file cannot be read, which counts as a size
                // mismatch unless the reported length is also -1.
                long existingFileSize = GetFileSize(targetDmgFilePath);
                if (targetUrlFileLength == existingFileSize)
                {
                    Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] File size is same.");
                    isNeedDownloadTargetDmg = false;
                }
                else
                {
                    Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] File size is not align.");
                    isNeedDownloadTargetDmg = true;
                }
            }
            else
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] File not exist, try to download file directly.");
                isNeedDownloadTargetDmg = true;
            }

            if (isNeedDownloadTargetDmg)
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] Start download target dmg.");
                // The earlier download is cancelled so it stops before a new one writes the same
                // path.
                if (downloadFileCoroutine != null)
                {
                    Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] Force stop previous download coroutine.");
                    ManagerComponent<WebRequestManager>.Instance.CancelDownloadFileCoroutine(downloadFileCoroutine);
                }

                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] targetUrl:{targetDmgFileUrl}, targetDmgFilePath:{targetDmgFilePath}");
                VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                // Assigning the handle and yielding it in one step lets OnDisable cancel the
                // download while this coroutine waits for it to finish.
                yield return downloadFileCoroutine = webServiceHelper.DownloadFromUrl(
                    targetDmgFileUrl,
                    null,
                    OnDownloadFromUrlComplete,
                    OnDownloadFromUrlComplete,
                    OnDownloadFromUrlError,
                    3600, true,
                    OnDownloadFromUrlProgress,
                    targetDmgFilePath);
            }

            // A run that skipped the download because sizes matched also reaches the success
            // branch, so IsTargetDmgReady becomes true for an existing matching file.
            if (!string.IsNullOrEmpty(theLastDownloadDmgError))
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] error:{theLastDownloadDmgError}");
            }
            else
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] Download complete.");
                isTargetDmgReady = true;

                if (isAutoOpened)
                {
                    Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(HandleDownloadTargetDmgCoroutine)}] Start open target dmg.");
                    OpenDmgInstaller();
                }
            }

            // Both handles are cleared at the end so the next trigger does not stop or cancel a
            // finished coroutine.
            downloadFileCoroutine = null;
            checkAndDownloadDmgCoroutine = null;
        }

        /// <summary>
        /// Checks only that the file exists at targetDmgFilePath; it does not consult
        /// IsTargetDmgReady or compare sizes.
        /// </summary>
        private bool IsUpdateAvailable()
        {
            return IsTargetFileExist(targetDmgFilePath);
        }

        private bool IsTargetFileExist(string filePath)
        {
            // An empty path is rejected before touching the file system.
            return !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        /// <summary>
        /// Returns without action when no file exists; otherwise opens it and quits the application
        /// only when the open command reports no error and isQuitApp is true, which is the default.
        /// </summary>
        public void OpenDmgInstaller(bool isQuitApp = true)
        {
            if (!IsUpdateAvailable())
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OpenDmgInstaller)}] File not ready.");
                return;
            }
            OpenTargetFile(targetDmgFilePath, (bool result) =>
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OpenDmgInstaller)}] OpenTargetFile result:{result}");
                if (result && isQuitApp)
                {
                    Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OpenDmgInstaller)}] Force quit app.");
                    Application.Quit();
                }
            });
        }

        /// <summary>
        /// Being async void, callers cannot await it; the outcome reaches them only through
        /// resultCallback, and non-macOS platforms get false at once without running any command.
        /// </summary>
        private async void OpenTargetFile(string filePath, System.Action<bool> resultCallback)
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.OSXPlayer)
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OpenTargetFile)}] Unexpected flatform.");
                resultCallback?.Invoke(false);
                return;
            }

            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OpenTargetFile)}] Start");

            string command = "open";
            // The path is wrapped in double quotes with inner quotes escaped, so spaces survive:
            // /a/b c.dmg becomes "/a/b c.dmg".
            string arguments = "\"" + filePath.Replace("\"", "\\\"") + "\"";

            string outputResult = "";
            string errorResult = "";
            // The command runs on a thread-pool task so the main thread is not blocked; its output
            // and error text are captured through the callbacks into the locals read after the
            // await.
            await Task.Run(() => { return MacAppUtils.ExecuteCommand(command, arguments, (result) => { outputResult = result; }, (errorMsg) => { errorResult = errorMsg; }); });

            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OpenTargetFile)}] End");

            // Success means only that no error text was reported.
            resultCallback?.Invoke(string.IsNullOrEmpty(errorResult));
        }

        private void DebugDownloadFile(string targetUrl)
        {
            if (downloadFileCoroutine != null)
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(DebugDownloadFile)}] Force stop previous download coroutine.");
                ManagerComponent<WebRequestManager>.Instance.CancelDownloadFileCoroutine(downloadFileCoroutine);
            }

            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(DebugDownloadFile)}] targetUrl:{targetUrl}, targetDmgFilePath:{targetDmgFilePath}");
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            downloadFileCoroutine = webServiceHelper.DownloadFromUrl(
                targetUrl,
                null,
                OnDownloadFromUrlComplete,
                OnDownloadFromUrlComplete,
                OnDownloadFromUrlError,
                3600, true,
                OnDownloadFromUrlProgress,
                targetDmgFilePath);
        }

        private void OnDownloadFromUrlComplete(string inStr)
        {
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OnDownloadFromUrlComplete)}] inStr:{inStr}");
        }

        private void OnDownloadFromUrlComplete(byte[] inBytes, string inPath)
        {
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OnDownloadFromUrlComplete)}]");
        }

        private void OnDownloadFromUrlProgress(float ratio)
        {
        }

        private void OnDownloadFromUrlError(string inErr)
        {
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OnDownloadFromUrlError)}] inErr: {inErr}");
            // Stored for HandleDownloadTargetDmgCoroutine, which reads it after the download
            // finishes to decide readiness.
            theLastDownloadDmgError = inErr;
        }

        private string PathProcess(string p_path)
        {
            return p_path.Replace('\\', '/');
        }

        /// <summary>
        /// Returns the length in bytes, or -1 when FileInfo cannot read it, for example when the
        /// file is missing.
        /// </summary>
        private long GetFileSize(string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                return fileInfo.Length;
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(GetFileSize)}] File not found: " + ex.Message);
                return -1;
            }
        }

        private void OnViverseBusinessVersionCheckedEvent(ViverseBusinessVersionCheckedEvent theEvent)
        {
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OnViverseBusinessVersionCheckedEvent)}]");
            // Nothing is downloaded when the version manager is absent or reports the minor
            // version as valid.
            if (VRMeetingVersionControlManager.instance == null || VRMeetingVersionControlManager.instance.IsMinorVersionValid)
            {
                // Do nothing if minor version is valid
                return;
            }

            if (theEvent.versionMetaInfo == null || string.IsNullOrEmpty(theEvent.versionMetaInfo.ServerVersion))
            {
                Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OnViverseBusinessVersionCheckedEvent)}] Unexpected case.");
                return;
            }

            // Renaming targetDmgFileName also moves targetDmgFilePath, so a file saved under
            // another version's name is not reused.
            isNewVersionDetected = true;
            targetDmgFileName = ComposeDmgFileNameWithVersion(theEvent.versionMetaInfo.ServerVersion);
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OnViverseBusinessVersionCheckedEvent)}] target file name:{SyncStringUtils.GetHideString(targetDmgFileName, 3)}");
            string targetUrl = DMG_HOST_URL + targetDmgFileName;
            TriggerDownloadAndOpenDmg(targetUrl);
        }

        private void OnViewerModeOpenMacUpdaterDmgEvent(ViewerModeOpenMacUpdaterDmgEvent theEvent)
        {
            Debug.Log($"[{nameof(VRMeetingMacUpdateManager)}][{nameof(OnViewerModeOpenMacUpdaterDmgEvent)}]");
            // Uses the default isQuitApp, so a successful open quits the app.
            OpenDmgInstaller();
        }

        /// <summary>
        /// Uses the first two dot-separated parts of the version: for 1.5.2 the global pattern
        /// gives VFB_v15_Mac.dmg and, when Version.IsChinaSku is true, the CN pattern gives
        /// VFB_v15_Mac_CN.dmg; a version without a dot, such as 7, falls back to the default name.
        /// </summary>
        private string ComposeDmgFileNameWithVersion(string rawVersionData)
        {
            string fileNamePattern = Version.IsChinaSku ? DMG_FILE_NAME_PATTERN_CN : DMG_FILE_NAME_PATTERN_GLOBAL;
            string resultName = DEFAULT_DMG_NAME;
            string[] versionStringArray = rawVersionData.Split('.');
            if (versionStringArray.Length >= 2)
            {
                resultName = string.Format(fileNamePattern, versionStringArray[0], versionStringArray[1]);
            }
            return resultName;
        }
    }
}
