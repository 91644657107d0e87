using System;
using UnityEngine;

namespace VRMeeting.DebugFunctions
{
    /// <summary>
    /// Keys and options of the debug screen capturer and the spectator camera. A key left at None is not used.
    /// </summary>
    [Serializable]
    public class ScreenCapturerSetting
    {
        /// <summary>
        /// Both are off by default, so the capturer and the spectator camera stay inactive until
        /// enabled here.
        /// </summary>
        public bool EnableScreenCapturer = false;
        public bool UsingSpectatorCamera = false;
        // width and height of the screenshots, in pixels
        public int ScreenshotResolution = 1024;

        public KeyCode ScreenCapturerKey = KeyCode.None;
        public KeyCode ToggleSpectatorCameraKey = KeyCode.None;
        public KeyCode ShowSpectatorCameraVisKey = KeyCode.None;
        public KeyCode HideSpectatorCameraVisKey = KeyCode.None;
        public KeyCode SetSpectatorCameraTransformToHmdKey = KeyCode.None;
        public KeyCode HideSelfAvatarKey = KeyCode.None;
    }
}
