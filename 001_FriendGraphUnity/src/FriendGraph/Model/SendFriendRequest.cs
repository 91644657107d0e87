using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class SendFriendRequest<T>
    {
        /// <summary>
        /// The name targetIri is the key sent in the body.
        /// </summary>
        public T targetIri;

        public SendFriendRequest(T targetIri)
        {
            this.targetIri = targetIri;
        }
    }
}
