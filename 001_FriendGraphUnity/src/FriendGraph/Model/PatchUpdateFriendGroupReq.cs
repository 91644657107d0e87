using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PatchUpdateFriendGroupReq<T1, T2, T3>
    {
        /// <summary>
        /// Each field name is a key of the sent body; the constructor arguments follow the same
        /// order.
        /// </summary>
        public T1 categoryId;
        public T2 name;
        public T3 service;

        public PatchUpdateFriendGroupReq(T1 categoryId, T2 name, T3 service)
        {
            this.categoryId = categoryId;
            this.name = name;
            this.service = service;
        }
    }
}
