using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class UpdateFriendGroupMembersReq<T1, T2>
    {
        /// <summary>
        /// Both field names are keys of the sent body; keep them unchanged.
        /// </summary>
        public T1 categoryId;
        public T2 memberIris;

        public UpdateFriendGroupMembersReq(T1 categoryId, T2 memberIris)
        {
            this.categoryId = categoryId;
            this.memberIris = memberIris;
        }
    }
}
