using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Plays the app's sound effects by their audio id (the name of the audio component loaded by VRMeetingAudioLoader).
    /// UI sounds play in 2D, in-meeting sounds at their target object.
    /// </summary>
    public static class VRMeetingSfxAudioPlayer
    {
        /// <summary>
        /// UI and fixed in-meeting cues have no target and always play in 2D.
        /// </summary>
        public static readonly Action PlayHoverSound = () => Play("UI_Hover", null, true);
        public static readonly Action PlayNonselectableSound = () => Play("UI_Nonselectable", null, true);
        public static readonly Action PlayTypingSound = () => Play("UI_Typing", null, true);
        public static readonly Action PlayCameraSound = () => Play("UI_Camera", null, true);
        public static readonly Action PlayCameraBSound = () => Play("UI_CameraB", null, true);
        public static readonly Action PlayEmojiSound = () => Play("UI_Emoji", null, true);
        public static readonly Action PlayMenuOpenSound = () => Play("UI_MenuOpen", null, true);
        public static readonly Action PlaySubMenuOpenSound = () => Play("UI_SubMenuOpen", null, true);
        public static readonly Action PlayMenuCloseSound = () => Play("UI_MenuClose", null, true);
        public static readonly Action PlaySubMenuCloseSound = () => Play("UI_SubMenuClose", null, true);
        public static readonly Action PlayAdjustVolumeSound = () => Play("UI_AdjustVolume", null, true);
        public static readonly Action PlayConfirmationSound = () => Play("UI_Confirmation", null, true);
        public static readonly Action PlayClickSound = () => Play("UI_Click", null, true);
        public static readonly Action PlayStartSound = () => Play("UI_Start", null, true);
        public static readonly Action PlayStopSound = () => Play("UI_Stop", null, true);
        public static readonly Action PlayFFRWSound = () => Play("UI_FFRW", null, true);
        public static readonly Action PlayTeleportSound = () => Play("InMeeting_Teleport", null, true);
        public static readonly Action PlayTeleportFastSound = () => Play("InMeeting_TeleportFast", null, true);
        public static readonly Action PlayWelcomeSound = () => Play("InMeeting_Welcome", null, true);
        public static readonly Action PlayCompletionSound = () => Play("InMeeting_Completion", null, true);
        public static readonly Action PlayLightToDarkSound = () => Play("InMeeting_LightToDark", null, true);
        public static readonly Action PlayDarkToLightSound = () => Play("InMeeting_DarkToLight", null, true);
        public static readonly Action PlayIntroSound = () => Play("Intro_Intro", null, true);

        /// <summary>
        /// These play at the target; with no target they fall back to 2D playback.
        /// </summary>
        public static readonly Action<GameObject> PlayPlayerJoinSound = target => Play("InMeeting_PlayerJoin", target, target == null);
        public static readonly Action<GameObject> PlayPlayerLeaveSound = target => Play("InMeeting_PlayerLeave", target, target == null);
        public static readonly Action<GameObject> PlayMonitorUnfoldSound = target => Play("InMeeting_MonitorUnfold", target, target == null);
        public static readonly Action<GameObject> PlayMonitorCloseSound = target => Play("InMeeting_MonitorClose", target, target == null);
        public static readonly Action<GameObject> PlayActiveDrawSound = target => Play("InMeeting_ActiveDraw", target, target == null);
        public static readonly Action<GameObject> PlayHighFiveClapSound = target => Play("InMeeting_HighFiveClap", target, target == null);
        public static readonly Action<GameObject> PlayHighFiveSmallSound = target => Play("InMeeting_HighFiveSmall", target, target == null);
        public static readonly Action<GameObject> PlayHighFiveBigSound = target => Play("InMeeting_HighFiveBig", target, target == null);
        public static readonly Action<GameObject> PlayBasketballSwishNetSound = target => Play("InMeeting_BasketballSwishNet", target, target == null);
        /// <summary>
        /// The target is ignored; every playing instance of this audio id is stopped.
        /// </summary>
        public static readonly Action<GameObject> StopActiveDrawSound = target => Stop("InMeeting_ActiveDraw");

        /// <summary>
        /// Returns null and plays nothing when VRMeetingAudioLoader has no object for the id, for
        /// example before it has loaded.
        /// </summary>
        private static GameObject Play(string audioId, GameObject target, bool is2D)
        {
            GameObject clipObject = VRMeetingAudioLoader.instance.GetAudioObject(audioId);
            if (clipObject == null)
            {
                return null;
            }
            return AudioManager.instance.Play(clipObject, target, is2D);
        }

        private static void Stop(string audioId)
        {
            AudioManager.instance.StopAllAudiosOfName(audioId);
        }
    }
}
