/*
 * Three event payloads for private talk with a user: a menu event that shows or hides the menu,
 * and start and stop events that carry only the user id.
 */
namespace VRMeeting.Events
{
    public class PrivateTalkMenuEvent
    {
        public readonly string userId;
        public readonly bool isShow;
        // the private talk was asked from the room control hub
        public readonly bool trigerByFromRCHub;

        /// <summary>
        /// With the defaults, new PrivateTalkMenuEvent(id) means show, with trigerByFromRCHub
        /// false.
        /// </summary>
        public PrivateTalkMenuEvent(string userId, bool isShow = true, bool trigerByFromRCHub = false)
        {
            this.userId = userId;
            this.isShow = isShow;
            this.trigerByFromRCHub = trigerByFromRCHub;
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
