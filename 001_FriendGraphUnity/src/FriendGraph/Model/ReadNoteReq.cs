using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class ReadNoteReq<T1, T2>
    {
        /// <summary>
        /// Both field names are the keys sent in the body.
        /// </summary>
        public T1 targetActorIri;
        public T2 noteIri;

        public ReadNoteReq(T1 targetActorIri, T2 noteIri)
        {
            this.targetActorIri = targetActorIri;
            this.noteIri = noteIri;
        }
    }
}
