using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class UserFriendMutualFriendReq<T1, T2>
    {
        /// <summary>
        /// Both iris and service are sent under these names.
        /// </summary>
        public T1 iris;
        public T2 service;

        public UserFriendMutualFriendReq(T1 iris, T2 service)
        {
            this.iris = iris;
            this.service = service;
        }
    }
}
