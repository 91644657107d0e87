using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class UpdateGroupChatMembersReq<T1, T2>
    {
        /// <summary>
        /// Both field names are keys of the sent body; keep them unchanged.
        /// </summary>
        public T1 targetActorIri;
        public T2 memberIris;

        public UpdateGroupChatMembersReq(T1 targetActorIri, T2 memberIris)
        {
            this.targetActorIri = targetActorIri;
            this.memberIris = memberIris;
        }
    }
}
