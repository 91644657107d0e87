using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Backend answer: the state of a big screen of the room (status 1: unfolded, showing).
    /// </summary>
    [Serializable]
    public class BigScreenData
    {
        /// <summary>
        /// screenIndex selects which big screen of the room this describes.
        /// </summary>
        public int screenIndex;
        public int status;
        public string version;
    }
}
