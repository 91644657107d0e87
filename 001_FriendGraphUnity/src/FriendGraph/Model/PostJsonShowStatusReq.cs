using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonShowStatusReq<T>
    {
        /// <summary>
        /// The name showOnlineStatus is the key sent in the body.
        /// </summary>
        public T showOnlineStatus;

        public PostJsonShowStatusReq(T showOnlineStatus)
        {
            this.showOnlineStatus = showOnlineStatus;
        }
    }
}
