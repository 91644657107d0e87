using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonSearchUserReq<T1, T2, T3>
    {
        /// <summary>
        /// As written, from is sent without the @ prefix, next to keyword and size.
        /// </summary>
        public T1 from;
        public T2 keyword;
        public T3 size;

        public PostJsonSearchUserReq(T1 @from, T2 keyword, T3 size)
        {
            this.@from = @from;
            this.keyword = keyword;
            this.size = size;
        }
    }
}
