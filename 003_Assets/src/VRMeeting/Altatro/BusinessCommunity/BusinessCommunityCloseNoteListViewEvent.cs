namespace VRMeeting.Altatro.BusinessCommunity
{
    // Asks to close the note list of a business chat.
    public class BusinessCommunityCloseNoteListViewEvent
    {
    }
}
