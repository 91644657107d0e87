using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonSearchUserByServiceReq<T1, T2, T3, T4>
    {
        /// <summary>
        /// The @ prefix in the constructor is not part of the name; the key sent is from.
        /// </summary>
        public T1 from;
        public T2 keyword;
        public T3 size;
        public T4 service;

        public PostJsonSearchUserByServiceReq(T1 @from, T2 keyword, T3 size, T4 service)
        {
            this.@from = @from;
            this.keyword = keyword;
            this.size = size;
            this.service = service;
        }
    }
}
