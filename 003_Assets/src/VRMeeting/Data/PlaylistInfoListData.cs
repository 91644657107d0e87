using System;
using System.Collections.Generic;

namespace VRMeeting.Data
{
    [Serializable]
    public class PlaylistInfoListData
    {
        /// <summary>
        /// The lower-case name follows the server's key for the track list.
        /// </summary>
        public List<PlaylistInfoData> data;
    }
}
