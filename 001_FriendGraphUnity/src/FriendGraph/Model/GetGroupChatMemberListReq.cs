using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class GetGroupChatMemberListReq<T1, T2, T3>
    {
        /// <summary>
        /// Field names, including from, become the JSON keys; renaming one changes the request
        /// body.
        /// </summary>
        public T1 from;
        public T2 size;
        public T3 targetActorIri;

        public GetGroupChatMemberListReq(T1 @from, T2 size, T3 targetActorIri)
        {
            this.@from = @from;
            this.size = size;
            this.targetActorIri = targetActorIri;
        }
    }
}
