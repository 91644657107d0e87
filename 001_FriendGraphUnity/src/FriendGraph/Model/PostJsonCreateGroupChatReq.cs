using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonCreateGroupChatReq<T1, T2, T3>
    {
        /// <summary>
        /// Field names are the JSON keys; the constructor sets each from the matching argument.
        /// </summary>
        public T1 name;
        public T2 summary;
        public T3 memberIris;

        public PostJsonCreateGroupChatReq(T1 name, T2 summary, T3 memberIris)
        {
            this.name = name;
            this.summary = summary;
            this.memberIris = memberIris;
        }
    }
}
