using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonSearchableReq<T>
    {
        /// <summary>
        /// The name searchable is the key sent in the body.
        /// </summary>
        public T searchable;

        public PostJsonSearchableReq(T searchable)
        {
            this.searchable = searchable;
        }
    }
}
