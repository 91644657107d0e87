using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonGetChatInfoReq<T>
    {
        /// <summary>
        /// The name targetActorIri is the key sent; renaming it changes the body.
        /// </summary>
        public T targetActorIri;

        public PostJsonGetChatInfoReq(T targetActorIri)
        {
            this.targetActorIri = targetActorIri;
        }
    }
}
