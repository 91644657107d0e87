using UnityEngine;

namespace CommonComponent
{
    /// <summary> Log helpers of the common components. </summary>
    public static class TBDebug
    {
        /// <summary>
        /// Forwards straight to Unity's Debug.Log, which logs the message's string form.
        /// </summary>
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
