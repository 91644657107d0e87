using UnityEngine;

namespace VRMeeting
{
    // Intents to the headset's launcher. Only an Android headset has that launcher: elsewhere the calls are logged only.
    public static class AndroidIntentUtils
    {
        /// <summary>
        /// Only logs the scene name and platform; no intent is sent.
        /// </summary>
        public static void LaunchLauncherScene(string sceneName)
        {
            Debug.Log("[AndroidIntentUtils][LaunchLauncherScene] " + sceneName + ", platform: " + Application.platform);
        }

        // Tells the launcher to stop its transition screen.
        public static void SendStopTransitionIntent()
        {
            Debug.Log("[AndroidIntentUtils][SendStopTransitionIntent] platform: " + Application.platform);
        }

        /// <summary>
        /// imageId is logged as given; nothing checks its range here.
        /// </summary>
        public static void SetupIntentImgThenSend(int imageId)
        {
            Debug.Log("[AndroidIntentUtils][SetupIntentImgThenSend] " + imageId + ", platform: " + Application.platform);
        }

        // The installed version of another app; empty when it can't be told (not installed, or not an Android headset).
        public static string CheckOtherAppVersion(string packageName)
        {
            Debug.Log("[AndroidIntentUtils][CheckOtherAppVersion] " + packageName);
            // Always empty here, so callers must treat empty as unknown and never compare it as a
            // version.
            return string.Empty;
        }
    }
}
