using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class UserFriendRelatedFriendsReq<T1, T2, T3, T4>
    {
        /// <summary>
        /// The @ prefix is not part of the name; the key sent is from.
        /// </summary>
        public T1 from;
        public T2 size;
        public T3 iris;
        public T4 service;

        public UserFriendRelatedFriendsReq(T1 @from, T2 size, T3 iris, T4 service)
        {
            this.@from = @from;
            this.size = size;
            this.iris = iris;
            this.service = service;
        }
    }
}
