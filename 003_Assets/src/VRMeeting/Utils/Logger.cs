using UnityEngine;

namespace VRMeeting.Utils
{
    /// <summary> The app's log: writes a message with the tag of the class that logs it. </summary>
    public static class Logger
    {
        /// <summary>
        /// Tag "Net" with message "up" logs "[Net] up".
        /// </summary>
        public static void Log(string tag, string message)
        {
            Debug.Log("[" + tag + "] " + message);
        }

        public static void LogWarning(string tag, string message)
        {
            Debug.LogWarning("[" + tag + "] " + message);
        }

        public static void LogError(string tag, string message)
        {
            Debug.LogError("[" + tag + "] " + message);
        }
    }
}
