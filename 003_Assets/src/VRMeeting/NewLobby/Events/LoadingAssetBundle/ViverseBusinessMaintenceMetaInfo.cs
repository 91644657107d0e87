using System;

namespace VRMeeting.NewLobby.Events.LoadingAssetBundle
{
    // The maintenance notice the server announces: its text and the window (unix seconds) in which it shows.
    [Serializable]
    public class ViverseBusinessMaintenceMetaInfo
    {
        public string title;
        public string content;
        /// <summary>
        /// long holds unix seconds beyond the range of int.
        /// </summary>
        public long startTime;
        public long endTime;
    }
}
