/*
 * Boots the Android app from an empty scene. Start sets landscape-only auto-rotation and logs
 * install and permission details. It then either loads the scene named by
 * pcSceneConfig.InitSceneName at once or, when the microphone check fails, hands off to
 * CheckPermissionsCoroutine. That coroutine sends the permission request and polls every 0.1
 * seconds, using the times that OnApplicationPause records to judge whether a system dialog
 * appeared and closed. It ends by loading the same scene through LoadSceneAsync, or by showing
 * permissionWarningUi, whose close action quits the app.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Android;

namespace VRMeeting
{
    public class VRMeetingAndroidEmptySceneManager : MonoBehaviour
    {
        /// <summary>
        /// Supplies InitSceneName, the scene this manager loads. Both load paths read it without a
        /// null check, so it must be assigned.
        /// </summary>
        [SerializeField] private VRMeeting.Scenes.VRMeetingSceneConfig pcSceneConfig;
        /// <summary>
        /// The panel shown when microphone permission is still missing. Start wires its close
        /// action to quit the app, and CheckPermissionsCoroutine activates it without a null check.
        /// </summary>
        [SerializeField] private VRMeeting.NoneVR.UICanvas.PermissionCheckCanvasController permissionWarningUi;
        private bool isPaused = false;
        private bool isMicrophonePermissionsAllow = false;

        /// <summary>
        /// Cached so the polling loop reuses one 0.1-second wait object instead of creating a new
        /// one on each pass.
        /// </summary>
        WaitForSeconds checkPermissionsInterval = new WaitForSeconds(0.1f);
        /// <summary>
        /// Holds -1 until a resume is seen. OnApplicationPause sets it to the real time of each
        /// resume, which is how the coroutine detects a permission dialog closing.
        /// </summary>
        private float lastAppPauseResumeTime = -1f;
        /// <summary>
        /// Holds -1 until the request is sent. It uses Time.realtimeSinceStartup, the same clock as
        /// lastAppPauseResumeTime, so the two can be compared directly.
        /// </summary>
        private float lastSendMicrophoneRequestTime = -1f;

        // Start is called before the first frame update
        void Start()
        {
            Debug.Log("[VRMeetingAndroidEmptySceneManager] identifier:" + Application.identifier);
            Debug.Log("[VRMeetingAndroidEmptySceneManager] installerName:" + Application.installerName);
            Debug.Log("[VRMeetingAndroidEmptySceneManager] installMode:" + Application.installMode.ToString());

            Debug.Log(BuildNumber.BUILD_NUMBER);
            // Only the two landscape orientations are enabled before the switch to AutoRotation.
            // The screen can therefore flip between left and right landscape but never turn to
            // portrait.
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            if (permissionWarningUi != null)
            {
                // Wired before any check runs, so the panel's close action quits the app whenever
                // the coroutine later shows it.
                permissionWarningUi.OnCloseAppCallback = OnPermissionUiCallback;
            }

            Debug.Log("[VRMeetingAndroidEmptySceneManager] Permission ExternalStorageRead:" + CheckExternalStorageReadPermissions().ToString());
            Debug.Log("[VRMeetingAndroidEmptySceneManager] Permission ExternalStorageWrite:" + CheckExternalStorageWritePermissions().ToString());

            isMicrophonePermissionsAllow = CheckMicrophonePermissions();
            if (!isMicrophonePermissionsAllow)
            {
                Debug.Log("[VRMeetingAndroidEmptySceneManager] Doesn't find microphone permissions, request microphone permission.");
                StartCoroutine(CheckPermissionsCoroutine());
                // Returns without loading the scene, because the coroutine loads it itself once
                // the permission result is known.
                return;
            }

            // Single mode replaces this empty scene with the init scene.
            StartCoroutine(LoadSceneAsync(pcSceneConfig.InitSceneName, OnSceneLoaded, LoadSceneMode.Single));
        }

        // Update is called once per frame
        void Update()
        {
        }

        private IEnumerator CheckPermissionsCoroutine()
        {
            // Stamped just before the request, so the 3-second and resume comparisons below
            // measure from the moment it was sent.
            lastSendMicrophoneRequestTime = Time.realtimeSinceStartup;
            SendMicrophonePermissionsRequest();
            // Waits one frame before polling, giving the request a chance to raise the system
            // dialog and pause the app.
            yield return null;
            while (isMicrophonePermissionsAllow == false)
            {
                // First exit: no resume has been seen and more than 3 seconds have passed since
                // the request. For example, with the request at 10.0 s and no pause by 13.1 s, the
                // loop takes one last reading and stops.
                if (lastAppPauseResumeTime == -1f && lastSendMicrophoneRequestTime != -1f && Time.realtimeSinceStartup > lastSendMicrophoneRequestTime + 3f)
                {
                    // No receive pause/resume event within 3 seconds, it should not popup permission dialog. 
                    Debug.Log("[VRMeetingAndroidEmptySceneManager] No receive pause/resume event, it should not popup permission dialog.");
                    isMicrophonePermissionsAllow = CheckMicrophonePermissions();
                    break;
                }
                else if (lastAppPauseResumeTime != -1f && lastSendMicrophoneRequestTime != -1f && 
                    lastAppPauseResumeTime > lastSendMicrophoneRequestTime && Time.realtimeSinceStartup > lastAppPauseResumeTime + 1f)
                {
                    // Resumed after the request, but still no permission 1 second later. 
                    Debug.Log("[VRMeetingAndroidEmptySceneManager] Wait too long. " + lastAppPauseResumeTime + " " + lastSendMicrophoneRequestTime);
                    // Second exit: a resume came after the request and more than 1 second has
                    // passed since it. For example, with the request at 10.0 s and a resume at
                    // 14.2 s, the loop stops once the time passes 15.2 s, taking one last reading.
                    isMicrophonePermissionsAllow = CheckMicrophonePermissions();
                    break;
                }
                // Otherwise the loop re-checks every 0.1 seconds and ends as soon as the check
                // reports permission.
                yield return checkPermissionsInterval;
                isMicrophonePermissionsAllow = CheckMicrophonePermissions();
            }
            yield return null;
            Debug.Log("[VRMeetingAndroidEmptySceneManager] isMicrophonePermissionsAllow:" + isMicrophonePermissionsAllow.ToString());
            if (isMicrophonePermissionsAllow)
            {
                yield return LoadSceneAsync(pcSceneConfig.InitSceneName, OnSceneLoaded, LoadSceneMode.Single);
            }
            else
            {
                Debug.Log("[VRMeetingAndroidEmptySceneManager] Popup permissions warning UI, because doesn't get microphone permissions.");
                // With permission still missing, the app stays on this scene until the panel's
                // close action quits it.
                permissionWarningUi.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Starts an asynchronous load and yields every frame until it finishes. It then waits one
        /// extra frame and invokes callback, which must not be null.
        /// </summary>
        private IEnumerator LoadSceneAsync(string sceneName, System.Action callback, LoadSceneMode loadSceneMode)
        {
            Debug.Log("[VRMeetingAndroidEmptySceneManager::LoadSceneAsync] sceneName:" + sceneName);
            AsyncOperation asyncLoadNextScene = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            while (!asyncLoadNextScene.isDone)
            {
                yield return null;
            }
            // Gives the newly loaded scene one more frame before callback runs.
            yield return null;
            callback();
        }

        void OnSceneLoaded()
        {
        }

        /// <summary>
        /// Only a resume (value false) updates lastAppPauseResumeTime; a pause is recorded in
        /// isPaused alone.
        /// </summary>
        private void OnApplicationPause(bool value)
        {
            Debug.Log("[VRMeetingAndroidEmptySceneManager] OnApplicationPause:" + value.ToString());
            isPaused = value;
            if (isPaused == false)
            {
                lastAppPauseResumeTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>Check external_storage read permissions, always return true.</summary>
        private bool CheckExternalStorageReadPermissions()
        {
            return true;
        }

        /// <summary>Check external_storage write permissions, always return true.</summary>
        private bool CheckExternalStorageWritePermissions()
        {
            return true;
        }

        /// <summary>Check microphone permissions, always return true.</summary>
        private bool CheckMicrophonePermissions()
        {
            return true;
        }

        /// <summary>Send microphone permissions request.</summary>
        private void SendMicrophonePermissionsRequest()
        {
        }

        /// <summary>
        /// Ends the app when the warning panel's close action fires.
        /// </summary>
        private void OnPermissionUiCallback()
        {
            Debug.Log("[VRMeetingAndroidEmptySceneManager] Force quit application, because doesn't get microphone permissions.");
            Application.Quit();
        }
    }
}
