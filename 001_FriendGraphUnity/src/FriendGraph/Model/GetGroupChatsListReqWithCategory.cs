using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class GetGroupChatsListReqWithCategory<T>
    {
        /// <summary>
        /// The field name categoryId is the key sent; keep it unchanged.
        /// </summary>
        public T categoryId;

        public GetGroupChatsListReqWithCategory(T categoryId)
        {
            this.categoryId = categoryId;
        }
    }
}
