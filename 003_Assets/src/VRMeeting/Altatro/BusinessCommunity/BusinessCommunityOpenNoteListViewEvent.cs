using FriendGraph.Business;

namespace VRMeeting.Altatro.BusinessCommunity
{
    // Asks to open the note list of a business chat.
    public class BusinessCommunityOpenNoteListViewEvent
    {
        /// <summary>
        /// May be null; the manager then treats no chat as open.
        /// </summary>
        public readonly IBusinessChat chat;

        public BusinessCommunityOpenNoteListViewEvent(IBusinessChat inChat)
        {
            chat = inChat;
        }
    }
}
