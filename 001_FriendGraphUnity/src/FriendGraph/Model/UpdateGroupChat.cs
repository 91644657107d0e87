using System;

namespace FriendGraph.Model
{
    // Body of the group chat profile update (name, summary) request.
    [Serializable]
    public class UpdateGroupChat<T1, T2, T3>
    {
        /// <summary>
        /// Field names are the JSON keys; the constructor arguments follow the field order.
        /// </summary>
        public T1 name;
        public T2 summary;
        public T3 targetActorIri;

        public UpdateGroupChat(T1 name, T2 summary, T3 targetActorIri)
        {
            this.name = name;
            this.summary = summary;
            this.targetActorIri = targetActorIri;
        }
    }
}
