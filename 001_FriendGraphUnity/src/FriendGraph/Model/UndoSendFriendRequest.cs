using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class UndoSendFriendRequest<T1, T2>
    {
        /// <summary>
        /// Both verb and targetIri are sent under these names.
        /// </summary>
        public T1 verb;
        public T2 targetIri;

        public UndoSendFriendRequest(T1 verb, T2 targetIri)
        {
            this.verb = verb;
            this.targetIri = targetIri;
        }
    }
}
