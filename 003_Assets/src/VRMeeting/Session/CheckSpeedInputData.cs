using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to measure the speed of the server of one area.
    /// </summary>
    [Serializable]
    public class CheckSpeedInputData
    {
        /// <summary>
        /// The key of the area to test, sent with the client version.
        /// </summary>
        public string areaKey;
        public string version;
    }
}
