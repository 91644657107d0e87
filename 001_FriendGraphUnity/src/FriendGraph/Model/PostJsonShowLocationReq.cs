using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonShowLocationReq<T>
    {
        /// <summary>
        /// The name showOnlineLocation is the key sent in the body.
        /// </summary>
        public T showOnlineLocation;

        public PostJsonShowLocationReq(T showOnlineLocation)
        {
            this.showOnlineLocation = showOnlineLocation;
        }
    }
}
