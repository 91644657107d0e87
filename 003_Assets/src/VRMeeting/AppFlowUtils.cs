using UnityEngine;

namespace VRMeeting
{
    // The app flow's values: the last personal office, the mute choices, the first launch.
    public static class AppFlowUtils
    {
        private const string PREF_HAS_LAUNCHED_BEFORE = "AppFlowUtils_HasLaunchedBefore";

        /// <summary>
        /// These values live only in memory and are lost when the app quits.
        /// </summary>
        public static string LastOfficeId = string.Empty;
        public static string LastOfficePwd = string.Empty;
        public static string LastOfficeToken = string.Empty;
        public static string LastOfficeOwner = string.Empty;
        public static bool IsLastOfficeOwner = false;

        // The room was full when joining.
        public static bool isGameFull = false;

        public static bool UserMuteSetting = false;
        public static bool JoinMeetingByMuted = false;
        public static bool DefaultMuteFromPortal = false;

        public static bool IsUserFirstTimeLaunch = true;

        // True if the app was signed in on this device before; remembers this launch.
        public static bool IsSecondTimeUser()
        {
            // A missing key reads as 0, so a fresh install counts as never launched.
            bool launchedBefore = PlayerPrefs.GetInt(PREF_HAS_LAUNCHED_BEFORE, 0) == 1;
            if (!launchedBefore)
            {
                // Only the first call on a device returns false. Save writes the flag at once
                // instead of waiting for the app to quit.
                PlayerPrefs.SetInt(PREF_HAS_LAUNCHED_BEFORE, 1);
                PlayerPrefs.Save();
            }
            return launchedBefore;
        }
    }
}
