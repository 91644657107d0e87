    /*
     * Holds the download state of one package: its name, app state, total and downloaded byte
     * counts, and start and completion timestamps, which default to zero.
     */
    using PlatformSDK;
    using System;
    using VRListSpace;
    using VRMeeting;
    using UnityEngine.UI;

namespace CommonComponent
{
    public class VRSAppProperty
    {

        public string PackageName { get; set; }
        public eAppState eState { get; set; }
        public Int64 FileSize { get; set; }
        public Int64 DownloadedSize { get; set; } = 0;

        public Int64 StartTime { get; set; } = 0;
        public Int64 DownloadCompleteTime { get; set; } = 0;
    }
}
