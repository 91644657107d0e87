using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Backend answer: who presents on a big screen of the room and who owns its shared web view.
    /// </summary>
    [Serializable]
    public class PresenterAndWebViewOwnerData
    {
        public int screenIndex;
        /// <summary>
        /// Presenter and web view owner are tracked separately for each screen, so the two ids may
        /// differ.
        /// </summary>
        public string presenterId;
        public string presenterName;
        public string webViewOwnerId;
        public string webViewOwnerName;
        public bool isOccupiedByRoomCreator;
        public string version;
    }
}
