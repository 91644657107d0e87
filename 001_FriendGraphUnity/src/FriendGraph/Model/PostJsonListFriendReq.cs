using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonListFriendReq<T>
    {
        /// <summary>
        /// The name listFriend is the key sent in the body.
        /// </summary>
        public T listFriend;

        public PostJsonListFriendReq(T listFriend)
        {
            this.listFriend = listFriend;
        }
    }
}
