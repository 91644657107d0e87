using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonTextMessageReq<T1, T2>
    {
        /// <summary>
        /// Both field names are keys; the constructor takes content first, then targetActorIri.
        /// </summary>
        public T1 content;
        public T2 targetActorIri;

        public PostJsonTextMessageReq(T1 content, T2 targetActorIri)
        {
            this.content = content;
            this.targetActorIri = targetActorIri;
        }
    }
}
