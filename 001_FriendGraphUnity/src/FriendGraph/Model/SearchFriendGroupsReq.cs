using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class SearchFriendGroupsReq<T1, T2>
    {
        /// <summary>
        /// Both field names are the keys sent in the body.
        /// </summary>
        public T1 keyword;
        public T2 service;

        public SearchFriendGroupsReq(T1 keyword, T2 service)
        {
            this.keyword = keyword;
            this.service = service;
        }
    }
}
