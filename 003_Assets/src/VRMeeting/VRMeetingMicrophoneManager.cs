/*
 * Scene singleton, found lazily through instance, that ties microphone handling to the app
 * lifecycle: EnableMicrophoneInApplication registers pause and quit callbacks with
 * VRMeetingAppLifeCycleManager under the MicrophoneManager priority, and quitting then stops
 * recording through MicrophoneRecordingManager.
 */
using CommonComponent.MicrophoneRecording;
using UnityEngine;

namespace VRMeeting
{
    public class VRMeetingMicrophoneManager : MonoBehaviour
    {
        static VRMeetingMicrophoneManager microphoneManager;

        public static VRMeetingMicrophoneManager instance
        {
            get
            {
                if (!microphoneManager)
                {
                    microphoneManager = FindObjectOfType(typeof(VRMeetingMicrophoneManager)) as VRMeetingMicrophoneManager;
                    if (!microphoneManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingMicrophoneManager script on a GameObject in your scene.");
                    }
                }

                return microphoneManager;
            }
        }

        bool enableMicrophoneInApplication = false;
        /// <summary>
        /// Guarded by enableMicrophoneInApplication so repeated calls register the lifecycle
        /// callbacks only once; the flag is never cleared, so later calls do nothing.
        /// </summary>
        public void EnableMicrophoneInApplication()
        {
            if (!enableMicrophoneInApplication)
            {
                Debug.Log($"[VRMeetingMicrophoneManager::EnableMicrophoneInApplication] Don't start recording on iOS/MacOS platform.");
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.MicrophoneManager, OnApplicationPauseHandler);
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.MicrophoneManager, OnApplicationQuitHandler);

                enableMicrophoneInApplication = true;
            }
        }

        /// <summary>
        /// Runs at application quit through the callback registered in
        /// EnableMicrophoneInApplication, stopping recording via the static recording manager.
        /// </summary>
        private void OnApplicationQuitHandler()
        {
            MicrophoneRecordingManager.StopRecording();
        }

        private void OnApplicationPauseHandler(bool pauseState)
        {
        }

        public bool SetMicrophoneDevice(bool isBluetooth)
        {
            return false;
        }
    }
}
