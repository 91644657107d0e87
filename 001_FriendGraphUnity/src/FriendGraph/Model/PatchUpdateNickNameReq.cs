using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PatchUpdateNickNameReq<T1, T2>
    {
        /// <summary>
        /// Both field names are keys of the sent body; keep them unchanged.
        /// </summary>
        public T1 nickName;
        public T2 friendIri;

        public PatchUpdateNickNameReq(T1 nickName, T2 friendIri)
        {
            this.nickName = nickName;
            this.friendIri = friendIri;
        }
    }
}
