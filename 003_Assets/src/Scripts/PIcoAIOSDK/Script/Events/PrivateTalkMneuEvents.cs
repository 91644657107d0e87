namespace VRMeeting.Events
{
    public class PrivateTalkMenuEvent
    {
        public readonly string userId;
        public readonly bool isShow;

        public PrivateTalkMenuEvent(string userId, bool isShow)
        {
            this.userId = userId;
            this.isShow = isShow;
        }
    }

    public class PrivateTalkStartEvent
    {
        public readonly string userId;

        public PrivateTalkStartEvent(string userId)
        {
            this.userId = userId;
        }
    }

    public class PrivateTalkStopEvent
    {
        public readonly string userId;

        public PrivateTalkStopEvent(string userId)
        {
            this.userId = userId;
        }
    }
}
