namespace VRMeeting.Events.Bulletin
{
    // Carries the bulletin board text from the server.
    public class ReceiveBulletinBoardInfoEvent
    {
        public readonly bool isSuccess;
        public readonly string title;
        public readonly string info;

        /// <summary>
        /// content is stored as info. Title and info keep whatever the caller passed, also when
        /// isSuccess is false.
        /// </summary>
        public ReceiveBulletinBoardInfoEvent(bool inIsSuccess, string title, string content)
        {
            isSuccess = inIsSuccess;
            this.title = title;
            info = content;
        }
    }
}
