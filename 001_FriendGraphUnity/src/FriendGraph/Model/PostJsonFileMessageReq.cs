using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonFileMessageReq<T1, T2>
    {
        /// <summary>
        /// The field names become the keys of the sent body.
        /// </summary>
        public T1 targetActorIri;
        public T2 files;

        public PostJsonFileMessageReq(T1 targetActorIri, T2 files)
        {
            this.targetActorIri = targetActorIri;
            this.files = files;
        }
    }
}
