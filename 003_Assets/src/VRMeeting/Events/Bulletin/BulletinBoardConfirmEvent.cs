namespace VRMeeting.Events.Bulletin
{
    // Raised when the user confirmed the bulletin board.
    public class BulletinBoardConfirmEvent
    {
    }
}
