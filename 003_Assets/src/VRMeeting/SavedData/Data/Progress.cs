using System;

namespace VRMeeting.SavedData.Data
{
    [Serializable]
    public class Progress
    {
        public bool progressLobbyLoginPage = false;
        public bool progressInMeetingPdfInteraction = false;
        public bool progressInMeetingWebviewInteraction = false;
        public bool progressInMeetingSafeZone = false;

        /// <summary>
        /// Must list every flag above, or a new flag survives a reset.
        /// </summary>
        public void Reset()
        {
            progressLobbyLoginPage = false;
            progressInMeetingPdfInteraction = false;
            progressInMeetingWebviewInteraction = false;
            progressInMeetingSafeZone = false;
        }
    }
}
