using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonNotificationReq<T>
    {
        /// <summary>
        /// The name messageNotification is the key sent in the body.
        /// </summary>
        public T messageNotification;

        public PostJsonNotificationReq(T messageNotification)
        {
            this.messageNotification = messageNotification;
        }
    }
}
