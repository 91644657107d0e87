using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class SearchFavoriteFriendsReq<T1, T2, T3>
    {
        /// <summary>
        /// Field names are the JSON keys; the constructor arguments follow the field order.
        /// </summary>
        public T1 keyword;
        public T2 onlineStatus;
        public T3 service;

        public SearchFavoriteFriendsReq(T1 keyword, T2 onlineStatus, T3 service)
        {
            this.keyword = keyword;
            this.onlineStatus = onlineStatus;
            this.service = service;
        }
    }
}
