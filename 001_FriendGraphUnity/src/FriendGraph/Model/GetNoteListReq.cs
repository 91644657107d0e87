using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class GetNoteListReq<T1, T2, T3>
    {
        public T1 from;
        public T2 size;
        public T3 targetActorIri;

        /// <summary>
        /// The @ prefix is not part of the name, so the field still serializes as from.
        /// </summary>
        public GetNoteListReq(T1 @from, T2 size, T3 targetActorIri)
        {
            this.@from = @from;
            this.size = size;
            this.targetActorIri = targetActorIri;
        }
    }

    /// <summary>
    /// This is the same body plus noteIri; the number of type arguments picks the variant.
    /// </summary>
    [Serializable]
    public class GetNoteListReq<T1, T2, T3, T4>
    {
        public T1 from;
        public T2 size;
        public T3 targetActorIri;
        public T4 noteIri;

        public GetNoteListReq(T1 @from, T2 size, T3 targetActorIri, T4 noteIri)
        {
            this.@from = @from;
            this.size = size;
            this.targetActorIri = targetActorIri;
            this.noteIri = noteIri;
        }
    }
}
