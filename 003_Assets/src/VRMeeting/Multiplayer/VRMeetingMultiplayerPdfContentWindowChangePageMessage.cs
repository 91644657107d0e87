using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Message: the PDF content window named by guid moved to page. The page is passed on as given,
    /// with no range check.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerPdfContentWindowChangePageMessage : VRMeetingMultiplayerBaseMessage
    {
        public string guid;
        public int page;

        public VRMeetingMultiplayerPdfContentWindowChangePageMessage(string senderPlayerId, int serialNum, string inGuid, int inPage) : base(senderPlayerId, serialNum)
        {
            this.guid = inGuid;
            this.page = inPage;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format("guid: {0}, page: {1}", guid, page);
        }
    }
}
